// Stand-in for UnityEngine.Rendering (scriptable render pipeline API) and the Core RP package's CommandBufferPool: draws
// nothing. Each frame the engine loop has the pipeline of GraphicsSettings.renderPipelineAsset (created once per asset)
// render the enabled cameras; a CommandBuffer records its commands in a list; a ScriptableRenderContext accepts the
// calls; the settings structs keep the values given.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum BuiltinRenderTextureType
    {
        None = 0,
        CurrentActive = 1,
        CameraTarget = 2
    }

    [System.Flags]
    public enum SortingCriteria
    {
        None = 0,
        SortingLayer = 1,
        RenderQueue = 2,
        BackToFront = 4,
        QuantizedFrontToBack = 8,
        OptimizeStateChanges = 16,
        CanvasOrder = 32,
        CommonOpaque = SortingLayer | RenderQueue | QuantizedFrontToBack | OptimizeStateChanges | CanvasOrder,
        CommonTransparent = SortingLayer | RenderQueue | BackToFront | OptimizeStateChanges
    }

    public struct RenderTargetIdentifier
    {
        internal BuiltinRenderTextureType m_Type;
        internal int m_NameID;
        internal Texture m_Texture;

        public RenderTargetIdentifier(BuiltinRenderTextureType type)
        {
            m_Type = type;
            m_NameID = -1;
            m_Texture = null;
        }

        public RenderTargetIdentifier(int nameID)
        {
            m_Type = BuiltinRenderTextureType.None;
            m_NameID = nameID;
            m_Texture = null;
        }

        public RenderTargetIdentifier(Texture tex)
        {
            m_Type = BuiltinRenderTextureType.None;
            m_NameID = -1;
            m_Texture = tex;
        }

        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) => new RenderTargetIdentifier(type);
        public static implicit operator RenderTargetIdentifier(int nameID) => new RenderTargetIdentifier(nameID);
        public static implicit operator RenderTargetIdentifier(Texture tex) => new RenderTargetIdentifier(tex);

        public override string ToString() => m_Texture != null ? m_Texture.name : m_NameID != -1 ? "NameID " + m_NameID : m_Type.ToString();
    }

    public struct ShaderTagId
    {
        readonly string m_Name;

        public ShaderTagId(string name)
        {
            m_Name = name;
        }

        public string name => m_Name;
    }

    public struct RenderQueueRange
    {
        int m_LowerBound;
        int m_UpperBound;

        public RenderQueueRange(int lowerBound, int upperBound)
        {
            m_LowerBound = lowerBound;
            m_UpperBound = upperBound;
        }

        public static RenderQueueRange all => new RenderQueueRange(0, 5000);
        public static RenderQueueRange opaque => new RenderQueueRange(0, 2500);
        public static RenderQueueRange transparent => new RenderQueueRange(2501, 5000);

        public int lowerBound { get => m_LowerBound; set => m_LowerBound = value; }
        public int upperBound { get => m_UpperBound; set => m_UpperBound = value; }
    }

    public struct SortingSettings
    {
        SortingCriteria m_Criteria;

        public SortingSettings(Camera camera)
        {
            m_Criteria = SortingCriteria.None;
        }

        public SortingCriteria criteria { get => m_Criteria; set => m_Criteria = value; }
    }

    public struct DrawingSettings
    {
        public const int maxShaderPasses = 16;
        ShaderTagId[] m_PassNames;
        SortingSettings m_SortingSettings;

        public DrawingSettings(ShaderTagId shaderPassName, SortingSettings sortingSettings)
        {
            m_PassNames = new ShaderTagId[maxShaderPasses];
            m_PassNames[0] = shaderPassName;
            m_SortingSettings = sortingSettings;
        }

        public SortingSettings sortingSettings { get => m_SortingSettings; set => m_SortingSettings = value; }

        public void SetShaderPassName(int index, ShaderTagId shaderPassName)
        {
            if (index < 0 || index >= maxShaderPasses) throw new System.ArgumentException("Index should range from 0 to DrawSettings.maxShaderPasses (" + maxShaderPasses + "), was " + index, nameof(index));
            if (m_PassNames == null) m_PassNames = new ShaderTagId[maxShaderPasses];
            m_PassNames[index] = shaderPassName;
        }
    }

    public struct FilteringSettings
    {
        RenderQueueRange m_RenderQueueRange;
        int m_LayerMask;

        public FilteringSettings(RenderQueueRange? renderQueueRange = null, int layerMask = -1)
        {
            m_RenderQueueRange = renderQueueRange ?? RenderQueueRange.all;
            m_LayerMask = layerMask;
        }

        public RenderQueueRange renderQueueRange { get => m_RenderQueueRange; set => m_RenderQueueRange = value; }
        public int layerMask { get => m_LayerMask; set => m_LayerMask = value; }
    }

    public struct ScriptableCullingParameters
    {
    }

    public struct CullingResults
    {
    }

    public class CommandBuffer
    {
        internal readonly struct Command
        {
            internal readonly string name;
            internal readonly object[] args;

            internal Command(string name, object[] args)
            {
                this.name = name;
                this.args = args;
            }

            public override string ToString() => name + "(" + string.Join(", ", args) + ")";
        }

        internal readonly List<Command> m_Commands = new List<Command>();

        public string name { get; set; }

        internal void Record(string command, params object[] args) => m_Commands.Add(new Command(command, args));

        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor) => Record(nameof(ClearRenderTarget), clearDepth, clearColor, backgroundColor);
        public void SetGlobalColor(int nameID, Color value) => Record(nameof(SetGlobalColor), nameID, value);
        public void SetGlobalVector(int nameID, Vector4 value) => Record(nameof(SetGlobalVector), nameID, value);
        public void SetGlobalFloat(int nameID, float value) => Record(nameof(SetGlobalFloat), nameID, value);
        public void SetGlobalTexture(int nameID, RenderTargetIdentifier value) => Record(nameof(SetGlobalTexture), nameID, value);
        public void SetGlobalMatrix(string name, Matrix4x4 value) => Record(nameof(SetGlobalMatrix), name, value);
        public void EnableShaderKeyword(string keyword) => Record(nameof(EnableShaderKeyword), keyword);
        public void DisableShaderKeyword(string keyword) => Record(nameof(DisableShaderKeyword), keyword);
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) => Record(nameof(Blit), source, dest);
        public void SetRenderTarget(RenderTargetIdentifier rt) => Record(nameof(SetRenderTarget), rt);
        public void SetRenderTarget(RenderTargetIdentifier color, RenderTargetIdentifier depth) => Record(nameof(SetRenderTarget), color, depth);

        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter, RenderTextureFormat format)
            => Record(nameof(GetTemporaryRT), nameID, width, height, depthBuffer, filter, format);
    }

    public static class CommandBufferPool
    {
        static readonly Stack<CommandBuffer> s_Pool = new Stack<CommandBuffer>();

        public static CommandBuffer Get(string name)
        {
            CommandBuffer cmd = s_Pool.Count > 0 ? s_Pool.Pop() : new CommandBuffer();
            cmd.name = name;
            return cmd;
        }

        public static void Release(CommandBuffer buffer)
        {
            buffer.m_Commands.Clear();
            s_Pool.Push(buffer);
        }
    }

    public struct ScriptableRenderContext
    {
        /// <summary>
        /// Ignores the buffer here. In Unity, its commands are scheduled on the context and run at
        /// Submit.
        /// </summary>
        public void ExecuteCommandBuffer(CommandBuffer commandBuffer)
        {
        }

        public void SetupCameraProperties(Camera camera)
        {
        }

        /// <summary>
        /// Always gives empty results here, whereas Unity gives the objects that are visible under
        /// the culling parameters.
        /// </summary>
        public CullingResults Cull(ref ScriptableCullingParameters parameters) => default(CullingResults);

        /// <summary>
        /// Draws nothing here. In Unity, it draws the culled renderers that pass the filter, in the
        /// given sort order.
        /// </summary>
        public void DrawRenderers(CullingResults cullingResults, ref DrawingSettings drawingSettings, ref FilteringSettings filteringSettings)
        {
        }

        /// <summary>
        /// Sends nothing here. In Unity, it executes all the work scheduled on the context.
        /// </summary>
        public void Submit()
        {
        }
    }

    public abstract class RenderPipeline
    {
        protected abstract void Render(ScriptableRenderContext context, Camera[] cameras);

        internal void InternalRender(ScriptableRenderContext context, Camera[] cameras) => Render(context, cameras);
    }

    public abstract class RenderPipelineAsset : ScriptableObject
    {
        protected abstract RenderPipeline CreatePipeline();

        internal RenderPipeline InternalCreatePipeline() => CreatePipeline();
    }

    public static class GraphicsSettings
    {
        public static RenderPipelineAsset renderPipelineAsset { get; set; }
    }

    // The engine's render loop: a pipeline asset set in the graphics settings gets its pipeline created once, which then
    // renders the enabled cameras each frame.
    internal static class RenderPipelineManager
    {
        static RenderPipelineAsset s_Asset;
        static RenderPipeline s_Pipeline;

        internal static void DoRenderLoop()
        {
            RenderPipelineAsset asset = GraphicsSettings.renderPipelineAsset;
            if (asset == null) return;
            if (!ReferenceEquals(asset, s_Asset))
            {
                s_Asset = asset;
                s_Pipeline = asset.InternalCreatePipeline();
            }
            try
            {
                s_Pipeline.InternalRender(default(ScriptableRenderContext), Camera.allCameras);
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
