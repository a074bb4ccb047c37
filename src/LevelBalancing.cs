/*
 * Holds the tuning data for one level as a ScriptableObject asset: display and objective text,
 * tray and scoring settings, light choices and the dig-find schedule. OnEnable picks the lighting
 * from lightSettings through a RandomBucket, and SelectRandomLighting can pick it again. The
 * owning Location and the scene's LevelCustomerList are looked up on first access and cached, so
 * customer data comes back null until a LevelCustomerList exists in a loaded scene. The nested
 * DigFindConfig turns an ordered list of DigFindHolder entries into score totals and thresholds,
 * and draws special customers for each kind of find.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using MiveRix;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public class LevelBalancing : ScriptableObject
{
    [SerializeField]
    public string overrideDisplayName;

    [SerializeField]
    [ELRENOR.LocalizedText]
    public string objectiveDescription;

    [SerializeField] 
    public Sprite objectiveSprite;

    [SerializeField] 
    public int episodeNumber;

    [SerializeField] 
    public int levelNumber;

    [SerializeField]
    public bool showShop = true;

    [SerializeField] 
    public bool isChallenge;

    [SerializeField]
    public bool forbidPause;

    [SerializeField] 
    public int traySize = 3;

    [SerializeField]
    public bool isGameIntro;


    [ShowInInspector]
    public string displayName  
    {
        get
        {
            if(!overrideDisplayName.IsNullOrWhitespace())
            {
                return overrideDisplayName;
            }
            
            // Falls back to a localisation key built from the first two characters of the asset
            // name, so an asset named "07_Desert" yields "GUI_Level_Title_07"; a name shorter than
            // two characters makes Substring throw.
            return "GUI_Level_Title_" + name.Substring(0, 2).PadLeft(2, '0');
        }
    }

    [SerializeField]
    public LightSettingAsset[] lightSettings;

    /// <summary>
    /// Not serialized, so only OnEnable or SelectRandomLighting set it at runtime, and it stays
    /// null when no bucket was built.
    /// </summary>
    [field:NonSerialized]
    public LightSettingAsset SelectedLightSetting {get;private set;}

    [SerializeField] 
    public bool hideTray;
    
    [SerializeField] 
    public int[] starScore = new[] {100, 200, 300};
    
    [SerializeField] 
    public int serviceDuration = 300000;


    /*************** MEMBERS ***************/
	  
    [SerializeField] 
    Vector2 _cameraOffset = Vector2.zero;

    [SerializeField]
    LightSettingAsset _areaLightSetting;

    [SerializeField] 
    private string _customEndOfShiftMessage;

    [Required]
    [SerializeField]
    [FormerlySerializedAs("_artefact")]
    ArtifactSetup _artifact;

    [InlineProperty]
    [HideLabel]
    [HideIf("IsPastLevel")]
    public DigFindConfig digFindConfig;

    public LevelBalancing ForceLoadNextLevel = null;
    
    List<CustomerParameters> _presentCustomerList;

    private void OnEnable()
    {
        // In play mode a missing or empty lightSettings becomes a one-slot array so that the
        // bucket below is still built, though that slot holds no asset.
        if (Application.isPlaying && (lightSettings == null || lightSettings.Length == 0))
        {
            lightSettings = new LightSettingAsset[1];
        }

        if (lightSettings != null && lightSettings.Length > 0)
        {
            _bucket = new RandomBucket<LightSettingAsset>(1, true, lightSettings);
            SelectedLightSetting = _bucket.Next;
        }
    }

    public bool IsPastLevel()
    {
        // Goes through the location property, which may scan the LevelsManifest on its first call;
        // returns false when no location owns this asset.
        return location != null && (location.timePeriod == LevelTimePeriod.Past);
    }

    public void SelectRandomLighting()
    {
        // Does nothing until OnEnable has built the bucket.
        if (_bucket != null)
        {
            SelectedLightSetting = _bucket.Next;
        }
    }

    public static LevelBalancing EditorCurrentLoadedBalancing { get; set; }

    public string CustomEndOfShiftMessage
    {
        get
        {
            return _customEndOfShiftMessage;
        }
    }

    public LightSettingAsset AreaLightSetting
    {
        get
        {
            return _areaLightSetting;
        }
    }

    public ArtifactSetup Artifact
    {
        get
        {
            return _artifact;
        }
    }

    public LightValues EditorPreviewLightValues
    {
        get
        {
            // The editor preview uses only the first light setting, evaluated at time 0, and falls
            // back to LightValues.Neutral when that slot is empty.
            if (lightSettings.Length > 0 && lightSettings[0] != null)
            {
                return lightSettings[0].EvaluateForTime(0);
            }

            return LightValues.Neutral;
        }
    }

    public bool IsCutscene
    {
        get
        {
            return isGameIntro;
        }
    }
  
    Location _location;
    public Location location
    {
        get
        {
            // Scans every location's level compositions in LevelsManifest for the one whose
            // balancing is this asset and caches the match; while nothing matches, the scan
            // repeats on each access.
            if (!_location)
            {
                foreach (Location loc in LevelsManifest.Instance.GetLocations())
                {
                    foreach (LevelComposition lc in loc.levels)
                    {
                        if (lc.balancing == this)
                        {
                            _location = loc;
                            break;
                        }
                    }
                }
            }

            return _location;
        }
    }

    
	
    LevelCustomerList _customerListHolder;
    
    public LevelCustomerList CustomerListHolder
    {
        get
        {
            // FindObjectOfType returns the first active LevelCustomerList in the loaded scenes.
            // The result is cached, and the search runs again while none is found or after the
            // cached component is destroyed.
            if (!_customerListHolder)
            {
                _customerListHolder = FindObjectOfType<LevelCustomerList>();
            }

            return _customerListHolder;
        }
    }

    /// <summary>
    /// Reading CustomerListHolder first also fills _customerListHolder, which the return line then
    /// reads directly; the method returns null when the scene has no LevelCustomerList.
    /// </summary>
    public CustomerConstraint GetBalancingConstraints()
    {
        if (!CustomerListHolder)
        {
            return null;
        }
        return _customerListHolder.balancingConstraint;
    }

    public List<CustomerParameters> customerOrderList
    {
        get
        {
            if (!CustomerListHolder)
            {
                return null;
            }
            return _customerListHolder.customerList;
        }
    }

    public Vector2 CameraOffset
    {
        get
        {
            return _cameraOffset;
        }
    }

    public enum DigFindType
    {
        Artifact,
        Optional,
        Currency,
        Mouse
    }

    /// <summary>
    /// One step of the dig-find schedule; DigFindConfig adds its ScoreNeeded to those of earlier
    /// entries to get thresholds, and Type decides which index field the inspector shows.
    /// </summary>
    [Serializable]
    public class DigFindHolder
    {
        [HideLabel]
        [HorizontalGroup("right", Width = 150)]
        [GUIColor("TypeColor")]
        [PropertyOrder(-1000)]
        public DigFindType Type;
        
        [InfoBox("Too many Artifact Pieces!", InfoMessageType.Error, "InvalidArtifactPiece")]
        [GUIColorIf("IsScoreTooSmall", 1, 1, 0)]
        [BoxGroup("right/Settings", false)]
        [PropertyOrder(100)]
        public int ScoreNeeded;

        bool IsArtifact => Type == DigFindType.Artifact;
        bool IsCurrency => Type == DigFindType.Currency;
        bool IsOptional => Type == DigFindType.Optional;
        
        private bool IsOptionalOrArtifactOrCurrency => IsOptional || IsArtifact || IsCurrency;

        [BoxGroup("right/Settings")]
        [ShowIf("IsOptional", true)]
        [ValueDropdown("OptionalDropdown")]
        [LabelText("Optional to find")]
        [PropertyOrder(10)]
        public int OptionalIndex;
        
        [BoxGroup("right/Settings")]
        [ShowIf("IsCurrency", true)]
        [ValueDropdown("CurrencyDropdown")]
        [LabelText("Currency to find")]
        [PropertyOrder(10)]
        public int CurrencyIndex;

        [BoxGroup("right/Settings")]
        [HideIf("IsArtifact")]
        [LabelText("CurrencyValue")]
        [ShowInInspector]
        public int CurrencyValue
        {
            // Artifact and Mouse finds report 0; optionals and currencies read the value from the
            // OptionalsSetup singleton at the stored index, which must be in range of the matching
            // list.
            get
            {
                if (IsArtifact)
                {
                    return 0;
                }
                if (IsOptional)
                {
                    return MiveRix.ScriptableSingleton<OptionalsSetup>.Instance.Optionals[OptionalIndex].CurrencyValue;
                }
                if (IsCurrency)
                {
                    return MiveRix.ScriptableSingleton<OptionalsSetup>.Instance.CurrencyOptionals[CurrencyIndex].CurrencyValue;
                }

                return 0;
            }
        }
    }
    
    [Serializable]
    public class DigFindConfig
    {
        [FoldoutGroup("TweakInfos")]
        [ShowInInspector]
        public int AllArtifactsFoundScore
        {
            get
            {
                // Sums ScoreNeeded over every entry up to and including the last artifact:
                // Artifact 100, Optional 50, Artifact 70, Currency 30 gives 220. With no artifact,
                // FindLastIndex gives -1, so Take(0) returns nothing and the sum is 0.
                var lastIndex = DigFindRelativeScores.FindLastIndex(o => o.Type == DigFindType.Artifact);
                return DigFindRelativeScores.Take(lastIndex + 1).Sum(o => o.ScoreNeeded);
            }
        }

        [FoldoutGroup("TweakInfos")]
        [ShowInInspector]
        public int ArtifactPiecesToFind
        {
            get
            {
                return DigFindRelativeScores.Count(c => c.Type == DigFindType.Artifact);
            }
        }

        public int[] CumulativeArtifactScores
        {
            get
            {
                // The array is computed once and then reused, but only while it is non-empty, so
                // with no artifact pieces it is rebuilt on every read; changes to
                // DigFindRelativeScores after the first read do not show up here.
                if (_cumulativeArtifactScores.Length > 0)
                {
                    return _cumulativeArtifactScores;
                }
                _cumulativeArtifactScores = new int[ArtifactPiecesToFind];

                // Entry i sums the entries after artifact i-1, up to and including artifact i. For
                // Optional 50, Artifact 100, Currency 30, Artifact 70, pass 0 adds 50 and 100 and
                // then breaks, giving 150. Pass 1 counts the first artifact as passed, then adds
                // 30 and 70, giving 100.
                for (var i = 0; i < ArtifactPiecesToFind; i++)
                {
                    var currentArtifact = 0;
                    foreach (var dh in DigFindRelativeScores)
                    {
                        if (dh.Type == DigFindType.Artifact && i > currentArtifact)
                        {
                            currentArtifact++;
                        }
                        else if (currentArtifact == i)
                        {
                            _cumulativeArtifactScores[i] += dh.ScoreNeeded;
                            if (dh.Type == DigFindType.Artifact)
                            {
                                break;
                            }
                        }
                    }
                }

                return _cumulativeArtifactScores;
            }
        }

        public int[] CumulativeOptionalScores
        {
            get
            {
                if (_optionalScoresEx.Length > 0)
                {
                    return _optionalScoresEx;
                }
                // Unlike the artifact scores, these are running totals, because each slot starts
                // from the previous slot's final value. Optional 50, Artifact 100, Optional 40,
                // Currency 30 gives 50 and 190, and the early break leaves out entries after the
                // last optional.
                _optionalScoresEx = new int[OptionalsToFind];

                var currentOptional = 0;
                foreach (var dh in DigFindRelativeScores)
                {
                    if (currentOptional >= OptionalsToFind)
                    {
                        break;
                    }

                    _optionalScoresEx[currentOptional] += dh.ScoreNeeded;

                    if (dh.Type == DigFindType.Optional)
                    {
                        currentOptional++;
                        if (currentOptional < OptionalsToFind)
                        {
                            _optionalScoresEx[currentOptional] = _optionalScoresEx[currentOptional - 1];
                        }
                    }
                }

                return _optionalScoresEx;
            }
        }
        
        
        [FoldoutGroup("TweakInfos")]
        [ShowInInspector]
        public int CurrencyToFind
        {
            get
            {
                return DigFindRelativeScores.Count(c => c.Type == DigFindType.Currency);
            }
        }
        
        [FoldoutGroup("TweakInfos")]
        [ShowInInspector]
        public int EverythingFoundScore
        {
            get
            {
                return DigFindRelativeScores.Sum(o => o.ScoreNeeded);
            }
        }

        [FoldoutGroup("TweakInfos")]
        [ShowInInspector]
        public int OptionalsToFind
        {
            get
            {
                return DigFindRelativeScores.Count(c => c.Type == DigFindType.Optional);
            }
        }
        
        /// <summary>
        /// Each of these four getters draws a random customer that is currently available from its
        /// list in SpecialDigfindCustomerHolder, or returns null when there is none.
        /// </summary>
        public CustomerParameters GetFreeSpecialArtifactFoundCustomer()
        {
            return GetSpecialFreeCustomer(MiveRix.ScriptableSingleton<SpecialDigfindCustomerHolder>.Instance.SpecialArtifactFindCustomers);
        }
        public CustomerParameters GetFreeSpecialOptionalFoundCustomer()
        {
            return GetSpecialFreeCustomer(MiveRix.ScriptableSingleton<SpecialDigfindCustomerHolder>.Instance.SpecialOptionalFindCustomers);
        }
        public CustomerParameters GetFreeSpecialCurrencyFoundCustomer()
        {
            return GetSpecialFreeCustomer(MiveRix.ScriptableSingleton<SpecialDigfindCustomerHolder>.Instance.SpecialCurrencyFindCustomers);
        }        
        public CustomerParameters GetFreeSpecialMouseFoundCustomer()
        {
            return GetSpecialFreeCustomer(MiveRix.ScriptableSingleton<SpecialDigfindCustomerHolder>.Instance.SpecialMouseFindCustomers);
        }
        
        
        private CustomerParameters GetSpecialFreeCustomer(List<CustomerParameters> specialCustomerList)
        {
            // Shuffles the indices by sorting on Random.value, then returns the first customer
            // that PersistentCustomerManager reports as available; an empty list or no available
            // customer yields null.
            var customerOrder = Enumerable.Range(0, specialCustomerList.Count).OrderBy(o => Random.value).ToArray();
            for (var i = 0; i < customerOrder.Length; ++i)
            {
                var cp = specialCustomerList[customerOrder[i]];
                if (PersistentCustomerManager.Instance.PersistantCustomerAvailable(cp))
                {
                    return cp;
                }
            }
            return null;
        }

        [ListDrawerSettings(OnEndListElementGUI = "DigFindRelativesAfterElementDraw", OnBeginListElementGUI = "DigFindRelativesBeforeElementDraw")]
        public List<DigFindHolder> DigFindRelativeScores = new List<DigFindHolder>();
        public int MinScoreBetweenFinds = 100;
        private int[] _cumulativeArtifactScores = new int[0];
        private int[] _optionalScoresEx = new int[0];
    }
    
    RandomBucket<LightSettingAsset> _bucket;
    
    [Serializable]
    public class CustomerOrderList
    {
        public List<CustomerParameters> CustomerList = new List<CustomerParameters>();
    }
}
