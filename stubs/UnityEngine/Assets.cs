// Stand-in for the Unity engine (not the engine): asset types, as plain objects. Nothing is
// rendered; PackTextures only lays the textures out.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Sets the textures side by side, padding apart, sizes this texture to hold them and
        /// returns each one's rect in 0..1 atlas space. Nothing is scaled to maximumAtlasSize.
        /// </summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
        {
            int atlasWidth = -padding;
            int atlasHeight = 0;
            foreach (Texture2D texture in textures)
            {
                atlasWidth += texture.width + padding;
                atlasHeight = System.Math.Max(atlasHeight, texture.height);
            }
            width = atlasWidth;
            height = atlasHeight;

            Rect[] rects = new Rect[textures.Length];
            float x = 0;
            for (int i = 0; i < textures.Length; i++)
            {
                rects[i] = new Rect(x / width, 0, (float)textures[i].width / width, (float)textures[i].height / height);
                x += textures[i].width + padding;
            }
            return rects;
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; }

        public Texture mainTexture { get; set; }
    }

    public class AudioClip : Object
    {
    }

    public class AnimationClip : Object
    {
    }

    public class Mesh : Object
    {
    }
}
