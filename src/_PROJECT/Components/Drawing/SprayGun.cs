/*
 * Paints onto networked canvases while a grabbed spray can is activated. Activation and
 * deactivation events from the XR interaction toolkit start and stop the particle effect and tilt
 * the trigger model. While spraying, Update casts a ray from the nozzle on each cooldown tick and
 * sends a stroke, sized by distance, to any TextureDrawing it hits.
 */
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

namespace _PROJECT.Components.Drawing
{
    public class SprayGun : XRGrabInteractable
    {
        #region SERIALIZED FIELDS

        public GameObject trigger;
        public ParticleSystem sprayPart;
        public Transform sprayPoint;
        public Color sprayColor;
        public float maxDistance = 0.5f;
        public int spraySize = 100;
        
        #endregion
        
        #region PRINCIPAL SECTION

        private int _layerMask;
        private float _cooldownTimer;
        private bool _isSpraying;

        protected override void OnActivated(ActivateEventArgs args)
        {
            base.OnActivated(args);
            StartSpray();
        }

        protected override void OnDeactivated(DeactivateEventArgs args)
        {
            base.OnDeactivated(args);
            StopSpray();
        }

        private void Awake()
        {
            base.Awake();
            sprayPart.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            _isSpraying = false;
            
            // The mask has only the Paintable layer's bit set, so the raycast ignores every other
            // layer.
            _layerMask = 1 << LayerMask.NameToLayer("Paintable");
        }

        private void StartSpray()
        {
            _isSpraying = true;
            // The -8.5 and +8.5 degree turns must stay paired so the trigger returns to its rest
            // pose.
            trigger.transform.Rotate(0f, 0f, -8.5f);
            sprayPart.Play(true);
        }

        private void StopSpray()
        {
            _isSpraying = false;
            trigger.transform.Rotate(0f, 0f, 8.5f);
            sprayPart.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        private void Update()
        {
            // Covers release of the grab while spraying, which may not raise OnDeactivated, so
            // particles are stopped and the trigger turned back here.
            if (!isSelected || !_isSpraying)
            { 
                if (!sprayPart.isPlaying) return;
                if (_isSpraying) trigger.transform.Rotate(0f, 0f, 8.5f);
                sprayPart.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                _isSpraying = false;
                return;
            }
            
            // Paces painting by time. After a miss the next ray waits 0.1 s and after a hit 0.05
            // s, so at most about 20 strokes a second go out.
            if (_cooldownTimer > 0)
            {
                _cooldownTimer -= Time.deltaTime;
                return;
            }
            
            if (!Physics.Raycast(sprayPoint.position, sprayPoint.forward, out RaycastHit hit, maxDistance, _layerMask))
            {
                Debug.Log("No hit");
                Debug.DrawLine(sprayPoint.position, sprayPoint.position + sprayPoint.forward * maxDistance, Color.red);
                _cooldownTimer = 0.1f;
                return;
            }
            
            Debug.Log("Hit " + hit.collider.name);
            Debug.DrawLine(sprayPoint.position, hit.point, Color.green);
            var canvas = hit.collider.GetComponent<TextureDrawing>();
            if (canvas == null) return;
            
            // Unity fills textureCoord only for mesh colliders.
            var textureCoord = hit.textureCoord;
            // Farther hits give bigger spots. With maxDistance 0.5 and spraySize 100, a hit at
            // 0.25 gives t = 0.5 and size 50. The raycast limit keeps t between 0 and 1.
            var size = Mathf.RoundToInt(Mathf.Lerp(0, spraySize, Vector3.Distance(sprayPoint.position, hit.point) / maxDistance));
            _cooldownTimer = 0.05f;
            // Goes through the canvas's network manager, so nothing is painted until the server
            // broadcasts the stroke back.
            canvas.Draw(textureCoord, sprayColor, size, sprayPoint.forward);
        }
        
        #endregion
    }
}
