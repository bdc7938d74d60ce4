/*
 * Relays paint strokes and canvas snapshots between clients and the server for the TextureDrawing
 * on the same object. A client's stroke goes to the server through RequestDrawOnTextureRPC, is
 * clamped there, and is broadcast so that each observer paints it locally. A client that starts
 * asks the server for its current texture, which is sent back only to that client and replaces its
 * local canvas.
 */
using FishNet.Connection;
using FishNet.Object;
using UnityEngine;

namespace _PROJECT.Components.Drawing
{
    public class NetworkDrawingManager : NetworkBehaviour
    {
        /// <summary>
        /// Set in both start callbacks. While it is null, the handlers skip their work and the
        /// server skips the clamp.
        /// </summary>
        private TextureDrawing _textureDrawing;
        
        // Server init
        public override void OnStartServer()
        {
            base.OnStartServer();
            _textureDrawing = GetComponent<TextureDrawing>();
        }
        
        // Client RPC
        [ServerRpc(RequireOwnership = false)]
        public void RequestDrawOnTextureRPC(Vector2 textureCoord, Color drawColor, int brushSize, Vector3 direction)
        {
            if (_textureDrawing != null)
                brushSize = Mathf.Clamp(brushSize, 0, Mathf.RoundToInt(_textureDrawing.maxBrushSize));
            DrawOnTextureRPC(textureCoord, drawColor, brushSize, direction);
        }

        // Client init
        public override void OnStartClient()
        {
            base.OnStartClient();
            _textureDrawing = GetComponent<TextureDrawing>();
            // A client that joins late asks for the canvas as painted so far.
            RequestCurrentTextureRPC();
        }
        
        // Client RPC
        [ServerRpc(RequireOwnership = false)]
        public void RequestCurrentTextureRPC(NetworkConnection conn = null)
        {
            if (_textureDrawing == null) return;
            
            SendCurrentTextureRPC(conn, _textureDrawing.CurrentTexture);
        }
        
        // Server RPC
        [TargetRpc]
        private void SendCurrentTextureRPC(NetworkConnection conn, Texture2D currentTexture)
        {
            if (_textureDrawing == null) return;

            _textureDrawing.SetTempTexture(currentTexture);
        }
        
        // Server RPC
        [ObserversRpc]
        private void DrawOnTextureRPC(Vector2 textureCoord, Color drawColor, int brushSize, Vector3 direction)
        {
            if (_textureDrawing == null) return;
            
            _textureDrawing.DrawOnTexture(textureCoord, drawColor, brushSize, direction);
        }
    }
}
