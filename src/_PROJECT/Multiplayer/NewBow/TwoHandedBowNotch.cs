using System.Linq;
using _PROJECT.Multiplayer.NewXRPlayerTest;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

namespace _PROJECT.Multiplayer.NewBow
{
    /// <summary>
    /// The notch on the bow's string, which the second hand grabs to draw. Grabbing it with a hand
    /// that holds an Arrow nocks that arrow; releasing it launches the arrow with the last pull.
    /// </summary>
    public class TwoHandedBowNotch : XRBaseInteractable
    {
        [SerializeField] private float maxPullDistance = 0.5f;
        [SerializeField] private StringRenderer stringRenderer;

        private Vector3 _restLocalPosition;
        private Arrow _nockedArrow;
        private float _pullAmount;
        private Vector3 _launchDirection;

        protected override void Awake()
        {
            base.Awake();
            _restLocalPosition = transform.localPosition;
        }

        protected override void OnSelectEntered(SelectEnterEventArgs args)
        {
            base.OnSelectEntered(args);
            var arrow = args.interactorObject.interactablesSelected.OfType<Arrow>().FirstOrDefault();
            if (arrow == null) return;

            // The hand lets go of the arrow, which then sits on the notch pointing along the bow.
            interactionManager.SelectExit(args.interactorObject, arrow);
            _nockedArrow = arrow;
            arrow.transform.SetParent(transform);
            arrow.transform.SetPositionAndRotation(transform.position, transform.parent.rotation);
        }

        private void Update()
        {
            if (isSelected) Draw(interactorsSelecting[0].transform);
        }

        protected override void OnSelectExited(SelectExitEventArgs args)
        {
            base.OnSelectExited(args);
            Draw(args.interactorObject.transform);
            if (_nockedArrow != null)
            {
                _nockedArrow.GetComponent<ArrowCaster>().LaunchArrow(this);
                _nockedArrow = null;
            }

            transform.localPosition = _restLocalPosition;
            stringRenderer.UpdateString(transform.position);
        }

        // The notch follows the hand; the pull is its distance from rest over maxPullDistance.
        private void Draw(Transform hand)
        {
            transform.position = hand.position;
            var restPosition = transform.parent.TransformPoint(_restLocalPosition);
            _pullAmount = Mathf.Clamp01(Vector3.Distance(transform.position, restPosition) / maxPullDistance);
            _launchDirection = restPosition - transform.position;
            stringRenderer.UpdateString(transform.position);
        }

        public float GetLastKnownPullAmount() => _pullAmount;

        public Vector3 GetLaunchDirection() => _launchDirection;
    }
}
