using System.Collections;
using _PROJECT.Multiplayer.NewXRPlayerTest;
using FishNet.Object;
using UnityEngine;

namespace _PROJECT.Components.Mole
{
    /// <summary>
    /// One mole of the machine: it rises when the machine asks, and an arrow that hits it while it
    /// is up scores a point and shows a +1 popup.
    /// </summary>
    public class Mole : NetworkBehaviour, IArrowHittable
    {
        [SerializeField] private PointsText pointsTextPrefab;

        private WhackAMoleMachine _machine;
        private Vector3 _downPosition;
        private bool _isUp;

        public void Rise(float distance, float appearTime, float disappearTime, WhackAMoleMachine machine)
        {
            if (_isUp) return;
            _isUp = true;
            _machine = machine;
            _downPosition = transform.position;
            transform.position += transform.up * distance;
            StartCoroutine(Lower(appearTime, disappearTime));
        }

        private IEnumerator Lower(float appearTime, float disappearTime)
        {
            yield return new WaitForSeconds(appearTime);
            var upPosition = transform.position;
            for (var time = 0f; time < disappearTime; time += Time.deltaTime)
            {
                transform.position = Vector3.Lerp(upPosition, _downPosition, time / disappearTime);
                yield return null;
            }

            GoDown();
        }

        public void Hit(Arrow arrow)
        {
            if (!_isUp) return;
            StopAllCoroutines();
            GoDown();
            _machine.MoleHit();

            var popup = Instantiate(pointsTextPrefab, transform.position + Vector3.up * 0.3f, Quaternion.identity);
            Spawn(popup.gameObject);
            popup.SetPoints(1);
        }

        private void GoDown()
        {
            transform.position = _downPosition;
            _isUp = false;
        }
    }
}
