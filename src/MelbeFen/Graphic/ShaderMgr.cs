using UnityEngine;

namespace MelbeFen.Graphic
{
    /// <summary>
    /// Shader per drawing type (normal, additive, alpha blended).
    /// </summary>
    public static class ShaderMgr
    {
        public enum ShaderTypeId
        {
            cUnknown,   // 指定なし
            cNormal,
            Add,
            AlphaBlend,
        }

        /// <summary>
        /// cUnknown gives null: the caller keeps the shader it has.
        /// </summary>
        public static Shader getShader(ShaderTypeId id)
        {
            switch (id)
            {
                case ShaderTypeId.cNormal:      return Shader.Find("Sprites/Default");
                case ShaderTypeId.Add:          return Shader.Find("Legacy Shaders/Particles/Additive");
                case ShaderTypeId.AlphaBlend:   return Shader.Find("Legacy Shaders/Particles/Alpha Blended");
            }
            return null;
        }
    }
}
