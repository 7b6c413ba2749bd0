// Stand-in for the Unity engine API (Sprite), written for running the game's scripts outside Unity.
namespace UnityEngine {
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public sealed class Sprite : Object {
        private Texture2D _texture;
        public Sprite() { name = ""; pixelsPerUnit = 100f; }

        public Texture2D texture { get { return IsNull(_texture) ? null : _texture; } }
        public Rect rect { get; private set; }
        // In pixels from the rect's bottom-left corner (Sprite.Create takes it normalised).
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Vector4 border { get; private set; }

        // Local bounds in world units around the pivot; a sprite is 0.2 deep, as in Unity.
        public Bounds bounds {
            get {
                float ppu = pixelsPerUnit <= 0 ? 100f : pixelsPerUnit;
                var size = new Vector3(rect.width / ppu, rect.height / ppu, 0.2f);
                var center = new Vector3((rect.width * 0.5f - pivot.x) / ppu, (rect.height * 0.5f - pivot.y) / ppu, 0f);
                return new Bounds(center, size);
            }
        }

        /// <summary>
        /// Always the four corners of the rect around the pivot, with triangles fixed at two; in
        /// Unity, SpriteMeshType.Tight sprites carry their own outline vertices.
        /// </summary>
        public Vector2[] vertices {
            get {
                float ppu = pixelsPerUnit <= 0 ? 100f : pixelsPerUnit;
                float x0 = -pivot.x / ppu, y0 = -pivot.y / ppu, x1 = (rect.width - pivot.x) / ppu, y1 = (rect.height - pivot.y) / ppu;
                return new[] { new Vector2(x0, y1), new Vector2(x1, y1), new Vector2(x1, y0), new Vector2(x0, y0) };
            }
        }
        public Vector2[] uv {
            get {
                float w = texture == null || texture.width == 0 ? 1 : texture.width, h = texture == null || texture.height == 0 ? 1 : texture.height;
                float u0 = rect.xMin / w, v0 = rect.yMin / h, u1 = rect.xMax / w, v1 = rect.yMax / h;
                return new[] { new Vector2(u0, v1), new Vector2(u1, v1), new Vector2(u1, v0), new Vector2(u0, v0) };
            }
        }
        public ushort[] triangles { get { return new ushort[] { 0, 1, 2, 2, 3, 0 }; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero); }
        /// <summary>
        /// extrude and meshType are not kept. In Unity, SpriteMeshType.Tight (the default here too)
        /// builds a mesh that follows the texture's alpha, and extrude pads that mesh.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border) {
            if (IsNull(texture)) { Debug.LogError("Sprite.Create: texture is null"); return null; }
            if (rect.xMin < 0 || rect.yMin < 0 || rect.xMax > texture.width || rect.yMax > texture.height) {
                Debug.LogError(string.Format("Could not create a sprite {0} from a texture {1}x{2}", rect, texture.width, texture.height));
                return null;
            }
            if (pixelsPerUnit <= 0) { Debug.LogError("Sprite.Create: pixelsPerUnit must be set to a positive number"); return null; }
            return new Sprite {
                _texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit, border = border
            };
        }
    }
}
