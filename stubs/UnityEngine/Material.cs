// Stand-in for the Unity engine: UnityEngine.Material (a property bag), Shader, Texture, Texture2D
// (pixels as a plain array), RenderTexture and RenderTextureFormat. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>A shader is only a name and the property names its materials have (none declared
    /// means "_Color" and "_MainTex").</summary>
    public sealed class Shader : Object {
        internal readonly string[] propertyNames;
        static readonly Dictionary<string, float> globalFloats = new Dictionary<string, float>();

        /// <summary>Stand-in only (Unity shaders come from assets): a shader whose materials have
        /// exactly these properties.</summary>
        public Shader(string name, params string[] propertyNames) {
            this.name = name;
            this.propertyNames = propertyNames ?? new string[0];
        }

        /// <summary>A shader of that name with the default properties.</summary>
        public static Shader Find(string name) { return new Shader(name); }

        public static void SetGlobalFloat(string name, float value) { globalFloats[name] = value; }

        public static float GetGlobalFloat(string name) {
            float value;
            return globalFloats.TryGetValue(name, out value) ? value : 0f;
        }

        internal static void Reset() { globalFloats.Clear(); }
    }

    /// <summary>HasProperty is true for the properties the material was made with (its shader's,
    /// or the names given to the constructor; "_Color" and "_MainTex" when none are given) and for
    /// any property set since.</summary>
    public class Material : Object {
        Shader shaderField;
        HashSet<string> declared;
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        static readonly string[] DefaultProperties = { "_Color", "_MainTex" };

        /// <summary>Stand-in only: a material with exactly these shader properties ("_Color" and
        /// "_MainTex" when none are given).</summary>
        public Material(params string[] propertyNames) {
            name = "New Material";
            Declare(propertyNames);
        }

        public Material(Shader shader) {
            name = "New Material";
            shaderField = shader;
            Declare(shader != null ? shader.propertyNames : null);
        }

        public Material(Material source) {
            name = source.name;
            shaderField = source.shaderField;
            declared = new HashSet<string>(source.declared);
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        void Declare(string[] names) {
            declared = new HashSet<string>(names != null && names.Length > 0 ? names : DefaultProperties);
        }

        public Shader shader {
            get { return shaderField; }
            set {
                shaderField = value;
                if(value != null)
                    Declare(value.propertyNames);
            }
        }

        public bool HasProperty(string name) {
            return declared.Contains(name) || floats.ContainsKey(name) || colors.ContainsKey(name) || textures.ContainsKey(name);
        }

        /// <summary>"_Color"; white until set.</summary>
        public Color color {
            get {
                Color c;
                return colors.TryGetValue("_Color", out c) ? c : Color.white;
            }
            set { colors["_Color"] = value; }
        }

        /// <summary>"_MainTex".</summary>
        public Texture mainTexture {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetFloat(string name, float value) { floats[name] = value; }

        public float GetFloat(string name) {
            float value;
            return floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetColor(string name, Color value) { colors[name] = value; }

        public Color GetColor(string name) {
            Color value;
            if(colors.TryGetValue(name, out value))
                return value;
            return name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f);
        }

        public void SetTexture(string name, Texture value) { textures[name] = value; }

        public Texture GetTexture(string name) {
            Texture value;
            return textures.TryGetValue(name, out value) ? value : null;
        }

        internal override Object CloneAsset() {
            var copy = (Material)base.CloneAsset();
            copy.declared = new HashSet<string>(declared);
            copy.floats = new Dictionary<string, float>(floats);
            copy.colors = new Dictionary<string, Color>(colors);
            copy.textures = new Dictionary<string, Texture>(textures);
            return copy;
        }
    }

    /// <summary>width and height are plain numbers (settable in the stand-in).</summary>
    public class Texture : Object {
        [SerializeField] int m_Width;
        [SerializeField] int m_Height;

        protected Texture() { }

        public virtual int width {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public virtual int height {
            get { return m_Height; }
            set { m_Height = value; }
        }
    }

    /// <summary>Pixels are a plain array, width * height, row by row from the bottom; all clear
    /// until set.</summary>
    public class Texture2D : Texture {
        Color[] pixels;

        public Texture2D(int width, int height) {
            this.width = width;
            this.height = height;
        }

        Color[] Pixels {
            get {
                int count = Math.Max(0, width) * Math.Max(0, height);
                if(pixels == null || pixels.Length != count)
                    pixels = new Color[count];
                return pixels;
            }
        }

        void CheckBlock(int x, int y, int blockWidth, int blockHeight) {
            if(x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > width || y + blockHeight > height)
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + "," + y + "," + blockWidth + "," + blockHeight + " in " + width + "x" + height + ")");
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) {
            CheckBlock(x, y, blockWidth, blockHeight);
            var all = Pixels;
            var block = new Color[blockWidth * blockHeight];
            for(int j = 0; j < blockHeight; ++j)
                Array.Copy(all, (y + j) * width + x, block, j * blockWidth, blockWidth);
            return block;
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) {
            CheckBlock(x, y, blockWidth, blockHeight);
            if(colors == null || colors.Length < blockWidth * blockHeight)
                throw new ArgumentException("Array size must be at least width*height");
            var all = Pixels;
            for(int j = 0; j < blockHeight; ++j)
                Array.Copy(colors, j * blockWidth, all, (y + j) * width + x, blockWidth);
        }

        /// <summary>Inert (there is no GPU copy).</summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        internal override Object CloneAsset() {
            var copy = (Texture2D)base.CloneAsset();
            copy.pixels = pixels == null ? null : (Color[])pixels.Clone();
            return copy;
        }
    }

    public enum RenderTextureFormat {
        ARGB32 = 0,
        Depth = 1,
        Default = 7
    }

    /// <summary>Inert: a size and a format.</summary>
    public class RenderTexture : Texture {
        [SerializeField] int m_Depth;
        [SerializeField] RenderTextureFormat m_Format;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) {
            this.width = width;
            this.height = height;
            m_Depth = depth;
            m_Format = format;
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) {
            // GetTemporary always makes a new texture in this stub, unlike Unity, which hands back
            // a previously released temporary texture of matching size and format when one is
            // free.
            return new RenderTexture(width, height, depthBuffer, format);
        }

        /// <summary>
        /// ReleaseTemporary ignores the texture in this stub, unlike Unity, which returns it to the
        /// pool that GetTemporary draws from.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp) { }
    }
}
