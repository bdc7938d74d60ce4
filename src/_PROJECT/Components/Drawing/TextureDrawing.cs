/*
 * Holds a working copy of a canvas texture and paints spray strokes into it. Start builds the copy
 * from initialDrawingTexture, scaled by the object's world scale, and puts it on this renderer's
 * material. Draw hands strokes to NetworkDrawingManager, whose broadcast calls DrawOnTexture on
 * each peer, and SetTempTexture swaps in a snapshot received from the server.
 */
using UnityEngine;

namespace _PROJECT.Components.Drawing
{
    public class TextureDrawing : MonoBehaviour
    {
        #region SERIALIZED FIELDS

        public Texture2D initialDrawingTexture;
        public float maxBrushSize = 100f;
        
        #endregion
        
        #region SECONDARY FIELDS

        private MeshRenderer _meshRenderer;
        private Texture2D _tempTexture;
        public NetworkDrawingManager networkDrawingManager;
        
        #endregion

        #region PRINCIPAL SECTION

        private void Start()
        {
            _meshRenderer = GetComponent<MeshRenderer>();
            networkDrawingManager = GetComponent<NetworkDrawingManager>();
            
            var lossyScale = transform.lossyScale;
            // For example, a 512x512 source on an object scaled (2, 0.5) gives a 1024x256 working
            // texture.
            _tempTexture = ResizeTexture(initialDrawingTexture, Mathf.RoundToInt(lossyScale.x * initialDrawingTexture.width), Mathf.RoundToInt(lossyScale.y * initialDrawingTexture.height));
            _meshRenderer.material.mainTexture = _tempTexture;
        }

        public Texture2D CurrentTexture => _tempTexture;

        public void SetTempTexture(Texture2D texture)
        {
            // The replaced texture is destroyed, so this component takes ownership of any texture
            // it is given.
            Destroy(_tempTexture);
            _tempTexture = texture;
            _meshRenderer.material.mainTexture = _tempTexture;
        }

        public void Draw(Vector2 textureCoord, Color color, int size, Vector3 direction)
        {
            networkDrawingManager.RequestDrawOnTextureRPC(textureCoord, color, size, direction);
        }

        public void DrawOnTexture(Vector2 textureCoord, Color color, int size, Vector3 direction) {
            size = Mathf.Clamp(size, 0, Mathf.RoundToInt(maxBrushSize));
            int x = Mathf.FloorToInt(textureCoord.x * _tempTexture.width);
            int y = Mathf.FloorToInt(textureCoord.y * _tempTexture.height);

            float rotAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            var rotation = Quaternion.AngleAxis(rotAngle, Vector3.forward);
            
            // Larger brushes scatter more sparsely. Size 50 with maxBrushSize 100 gives sizeFactor
            // 0.55, effectiveRadius 27.5 and round(π·27.5²) = 2376 samples over a disc of radius
            // 50. Size 0 draws nothing.
            var sizeFactor = Mathf.Lerp(1, 0.1f, size / maxBrushSize);
            var effectiveRadius = size * sizeFactor;
            
            var iterations = Mathf.RoundToInt(Mathf.PI * effectiveRadius * effectiveRadius);
            for (var i = 0; i < iterations; i++) {
                // Samples the square around the centre and drops points outside the disc of radius
                // size, so about a fifth of the iterations set no pixel.
                var pointPos = new Vector2(Random.Range(-size, size), Random.Range(-size, size));
                if (pointPos.magnitude > size) continue; 
                pointPos = rotation * pointPos;
                
                float alpha = Random.Range(0f, 1f);

                Color newColor = new Color(color.r, color.g, color.b, alpha * color.a);
                // SetPixel overwrites the pixel with the random alpha instead of blending over it.
                // The single Apply after the loop uploads the whole stroke.
                _tempTexture.SetPixel(x + Mathf.RoundToInt(pointPos.x), y + Mathf.RoundToInt(pointPos.y), newColor);
            }
            _tempTexture.Apply();
        }
        
        private Texture2D ResizeTexture(Texture2D inputTexture, int newWidth, int newHeight)
        {
            Texture2D outputTexture = new Texture2D(newWidth, newHeight);
            Color[] pixels = new Color[newWidth * newHeight];

            for (int y = 0; y < newHeight; y++)
            {
                for (int x = 0; x < newWidth; x++)
                {
                    // Samples the source bilinearly at each output pixel's lower-left corner in UV
                    // space.
                    float u = (float)x / newWidth;
                    float v = (float)y / newHeight;

                    pixels[y * newWidth + x] = inputTexture.GetPixelBilinear(u, v);
                }
            }
            
            outputTexture.SetPixels(pixels);
            outputTexture.Apply();

            return outputTexture;
        }
        
        #endregion
    }
}
