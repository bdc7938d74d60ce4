/*
 * Lets FishNet send Texture2D values, such as the canvas snapshot, as a PNG byte block prefixed
 * with its length. Reading rejects a negative length or one longer than the remaining bytes. It
 * returns null when the length is bad or the PNG fails to decode.
 */
using FishNet.Serializing;
using UnityEngine;

namespace _PROJECT.Components.Drawing
{
    public static class Texture2DSerializer 
    {
        public static void WriteTexture2D(this Writer writer, Texture2D texture)
        {
            var bytes = texture.EncodeToPNG();
            writer.WriteInt32(bytes.Length);
            writer.WriteBytes(bytes, 0, bytes.Length);
        }

        public static Texture2D ReadTexture2D(this Reader reader)
        {
            var length = reader.ReadInt32();
            if (length < 0 || length > reader.Remaining)
            {
                Debug.LogError("Failed to load texture from byte array");
                return null;
            }
            var bytes = new byte[length];
            reader.ReadBytes(ref bytes, length);
            
            // The 1024x1024 size is only a starting value, because LoadImage resizes the texture
            // to the PNG's dimensions.
            var texture = new Texture2D(1024, 1024);
            if (texture.LoadImage(bytes))
                return texture;
            
            Debug.LogError("Failed to load texture from byte array");
            return null;
        }
    }
}
