// Stand-in for Sirenix Odin Inspector (Sirenix.OdinInspector): the inspector attributes the game puts on its
// fields, properties and methods, with the options it passes. They only carry their values; there is no editor.
using System;

namespace Sirenix.OdinInspector
{
    public enum InfoMessageType
    {
        None,
        Info,
        Warning,
        Error
    }

    public enum ObjectFieldAlignment
    {
        Left,
        Center,
        Right
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public abstract class PropertyGroupAttribute : Attribute
    {
        public string GroupID;
        public string GroupName;
        public float Order;

        protected PropertyGroupAttribute(string groupId, float order)
        {
            GroupID = groupId;
            Order = order;
            int slash = groupId != null ? groupId.LastIndexOf('/') : -1;
            GroupName = slash >= 0 ? groupId.Substring(slash + 1) : groupId;
        }

        protected PropertyGroupAttribute(string groupId) : this(groupId, 0f)
        {
        }
    }

    public class BoxGroupAttribute : PropertyGroupAttribute
    {
        public bool ShowLabel;
        public bool CenterLabel;

        public BoxGroupAttribute(string group, bool showLabel = true, bool centerLabel = false, float order = 0) : base(group, order)
        {
            ShowLabel = showLabel;
            CenterLabel = centerLabel;
        }
    }

    public class FoldoutGroupAttribute : PropertyGroupAttribute
    {
        public FoldoutGroupAttribute(string groupName, float order = 0) : base(groupName, order)
        {
        }
    }

    public class HorizontalGroupAttribute : PropertyGroupAttribute
    {
        public float Width;
        public float MarginLeft;
        public float MarginRight;

        public HorizontalGroupAttribute(string group, float width = 0, int marginLeft = 0, int marginRight = 0, float order = 0) : base(group, order)
        {
            Width = width;
            MarginLeft = marginLeft;
            MarginRight = marginRight;
        }

        public HorizontalGroupAttribute(float width = 0, int marginLeft = 0, int marginRight = 0, float order = 0) : this("_DefaultHorizontalGroup", width, marginLeft, marginRight, order)
        {
        }
    }

    public class VerticalGroupAttribute : PropertyGroupAttribute
    {
        public VerticalGroupAttribute(string groupId, float order = 0) : base(groupId, order)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class RequiredAttribute : Attribute
    {
        public string ErrorMessage;

        public RequiredAttribute()
        {
        }

        public RequiredAttribute(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class InfoBoxAttribute : Attribute
    {
        public string Message;
        public InfoMessageType InfoMessageType;
        public string VisibleIf;

        public InfoBoxAttribute(string message, InfoMessageType infoMessageType = InfoMessageType.Info, string visibleIfMemberName = null)
        {
            Message = message;
            InfoMessageType = infoMessageType;
            VisibleIf = visibleIfMemberName;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class ShowIfAttribute : Attribute
    {
        public string MemberName;
        public object Value;

        /// <summary>
        /// animate is dropped in this stub. Odin keeps it in an Animate field that turns the show
        /// and hide animation on or off.
        /// </summary>
        public ShowIfAttribute(string memberName, bool animate = true)
        {
            MemberName = memberName;
        }

        public ShowIfAttribute(string memberName, object optionalValue, bool animate = true)
        {
            MemberName = memberName;
            Value = optionalValue;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class HideIfAttribute : Attribute
    {
        public string MemberName;
        public object Value;

        /// <summary>
        /// animate is dropped in this stub. Odin keeps it in an Animate field that turns the show
        /// and hide animation on or off.
        /// </summary>
        public HideIfAttribute(string memberName, bool animate = true)
        {
            MemberName = memberName;
        }

        public HideIfAttribute(string memberName, object optionalValue, bool animate = true)
        {
            MemberName = memberName;
            Value = optionalValue;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class EnableIfAttribute : Attribute
    {
        public string MemberName;

        public EnableIfAttribute(string memberName)
        {
            MemberName = memberName;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class DisableIfAttribute : Attribute
    {
        public string MemberName;

        public DisableIfAttribute(string memberName)
        {
            MemberName = memberName;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class SuffixLabelAttribute : Attribute
    {
        public string Label;
        public bool Overlay;

        public SuffixLabelAttribute(string label, bool overlay = false)
        {
            Label = label;
            Overlay = overlay;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class LabelTextAttribute : Attribute
    {
        public string Text;

        public LabelTextAttribute(string text)
        {
            Text = text;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class LabelWidthAttribute : Attribute
    {
        public float Width;

        public LabelWidthAttribute(float width)
        {
            Width = width;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class PropertyOrderAttribute : Attribute
    {
        public float Order;

        public PropertyOrderAttribute(float order)
        {
            Order = order;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class OnValueChangedAttribute : Attribute
    {
        public string Action;
        public bool IncludeChildren;

        public OnValueChangedAttribute(string action, bool includeChildren = false)
        {
            Action = action;
            IncludeChildren = includeChildren;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class PreviewFieldAttribute : Attribute
    {
        public float Height;
        public ObjectFieldAlignment Alignment;

        public PreviewFieldAttribute()
        {
        }

        public PreviewFieldAttribute(float height)
        {
            Height = height;
        }

        public PreviewFieldAttribute(float height, ObjectFieldAlignment alignment)
        {
            Height = height;
            Alignment = alignment;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class TableColumnWidthAttribute : Attribute
    {
        public int Width;
        public bool Resizable;

        public TableColumnWidthAttribute(int width, bool resizable = true)
        {
            Width = width;
            Resizable = resizable;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class TableListAttribute : Attribute
    {
        public bool AlwaysExpanded;
        public bool ShowPaging;
        public bool ShowIndexLabels;
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class ListDrawerSettingsAttribute : Attribute
    {
        public string OnBeginListElementGUI;
        public string OnEndListElementGUI;
        public bool ShowIndexLabels;
        public bool Expanded;
        public bool HideAddButton;
        public bool HideRemoveButton;
        public bool IsReadOnly;
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class ValueDropdownAttribute : Attribute
    {
        public string MemberName;

        public ValueDropdownAttribute(string memberName)
        {
            MemberName = memberName;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class WrapAttribute : Attribute
    {
        public double Min;
        public double Max;

        public WrapAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class MinMaxSliderAttribute : Attribute
    {
        public float MinValue;
        public float MaxValue;
        public bool ShowFields;

        public MinMaxSliderAttribute(float minValue, float maxValue, bool showFields = false)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            ShowFields = showFields;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class PropertyRangeAttribute : Attribute
    {
        public double Min;
        public double Max;
        public string MaxGetter;

        public PropertyRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public PropertyRangeAttribute(double min, string maxGetter)
        {
            Min = min;
            MaxGetter = maxGetter;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class GUIColorAttribute : Attribute
    {
        public string GetColor;

        public GUIColorAttribute(string getColor)
        {
            GetColor = getColor;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class AssetSelectorAttribute : Attribute
    {
        public string Paths;
    }

    [AttributeUsage(AttributeTargets.All, Inherited = true)] public class ShowInInspectorAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All, Inherited = true)] public class ButtonAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All, Inherited = true)] public class ReadOnlyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All, Inherited = true)] public class InlinePropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All, Inherited = true)] public class AssetsOnlyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All, Inherited = true)] public class EnableGUIAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All, Inherited = true)] public class HideLabelAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All, Inherited = true)] public class ToggleLeftAttribute : Attribute { }
}
