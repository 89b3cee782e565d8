using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace UnityFramework.Runtime.Materials
{
    /// <summary>
    /// art use this class to generate the cobined texture material, custom mesh vertex uv to adjust to the texture correspond place
    /// </summary>
    internal class UFCombiedTextureMaterial : UFSmartMaterialBase
    {
        protected Texture2D m_combineTex;
        protected List<Texture> m_texList;
        protected Vector2[] m_atlasUV;

        internal static string ConvertTexturesToKey(List<Texture2D> textures)
        {
            StringBuilder sb = new StringBuilder();
            for(int i=0;i<textures.Count;i++)
            {
                sb.Append(textures[i].name);
            }
            return sb.ToString();
        }

        internal UFCombiedTextureMaterial(List<Texture2D> textures, Shader shader, ref Vector2[] meshUV)
        {
            m_key = ConvertTexturesToKey(textures);
            m_combineTex = new Texture2D(128, 128);
            // No padding, at most 4096 pixels, and the source textures become non-readable once
            // packed.
            Rect[] rect = m_combineTex.PackTextures(textures.ToArray(), 0, 4096, true);

            // This is not a copy: the loop rewrites the caller's UV array before meshUV is
            // replaced with the atlas UVs.
            Vector2[] tmpAtlasUV = meshUV;
            m_atlasUV = new Vector2[tmpAtlasUV.Length];
            int ab = 0;
            for (int i = 0; i < m_atlasUV.Length; i++)
            {
                // The tens part of u picks the packed texture and the rest is the local u. E.g.
                // u=13.4 gives texture 1, local 3.4, which is over 2, so it becomes -6.6 on
                // texture 2.
                ab = (int)tmpAtlasUV[i].x / 10;
                tmpAtlasUV[i].x = tmpAtlasUV[i].x - ab * 10;
                if (tmpAtlasUV[i].x > 2)
                {
                    tmpAtlasUV[i].x = tmpAtlasUV[i].x - 10;
                    ab++;
                }
                // An index past the last rect falls back to the last texture.
                if (ab >= rect.Length)
                {
                    ab = rect.Length - 1;
                }
                m_atlasUV[i].x = Mathf.Lerp(rect[ab].xMin, rect[ab].xMax, tmpAtlasUV[i].x);
                m_atlasUV[i].y = Mathf.Lerp(rect[ab].yMin, rect[ab].yMax, tmpAtlasUV[i].y);
            }

            meshUV = m_atlasUV;

            m_mat = new Material(shader);
            m_mat.name = m_key;
            m_mat.mainTexture = m_combineTex;
        }

        internal Vector2[] AtlasUV
        {
            get { return m_atlasUV; }
        }

        public override void Clear()
        {
            if (m_combineTex != null)
            {
                Texture2D.Destroy(m_combineTex);
                m_combineTex = null;
            }

            if (m_mat != null)
            {
                GameObject.Destroy(m_mat);
                m_mat = null;
            }

            m_texList = null;
            m_atlasUV = null;

            // Also drops the reference count, so Clear should only run once the material is
            // finished with.
            m_refCount = 0;
        }
    }
}
