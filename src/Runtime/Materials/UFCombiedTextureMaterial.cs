/*
 * Builds a material whose main texture is an atlas packed from several textures, and remaps the
 * mesh UVs into that atlas so each vertex samples its own source texture. The material is keyed
 * and named by the joined texture names. Clear destroys the atlas and the material.
 */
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
            // Names are joined with no separator. For example, textures named rock and moss give
            // the key rockmoss.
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
            // PackTextures grows the 128x128 texture as needed, up to 4096, with no padding. It
            // returns one rectangle per input texture, in input order and in 0 to 1 UV space.
            Rect[] rect = m_combineTex.PackTextures(textures.ToArray(), 0, 4096, true);

            // The loop rewrites the caller's UV array in place before meshUV is replaced with the
            // atlas UVs.
            m_atlasUV = new Vector2[meshUV.Length];
            int texIndex = 0;
            for (int i = 0; i < m_atlasUV.Length; i++)
            {
                // The tens of x carry the texture index. 10.25 gives index 1 and u 0.25. 29.8
                // gives index 2 and 9.8, which is over 2, so it becomes index 3 with u -0.2; Lerp
                // clamps that to the left edge of rect 3.
                texIndex = (int)meshUV[i].x / 10;
                meshUV[i].x = meshUV[i].x - texIndex * 10;
                if (meshUV[i].x > 2)
                {
                    meshUV[i].x = meshUV[i].x - 10;
                    texIndex++;
                }
                if (texIndex >= rect.Length)
                {
                    texIndex = rect.Length - 1;
                }
                m_atlasUV[i].x = Mathf.Lerp(rect[texIndex].xMin, rect[texIndex].xMax, meshUV[i].x);
                // y is not decoded and is used directly as the position within the chosen
                // rectangle.
                m_atlasUV[i].y = Mathf.Lerp(rect[texIndex].yMin, rect[texIndex].yMax, meshUV[i].y);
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

            m_refCount = 0;
        }
    }
}
