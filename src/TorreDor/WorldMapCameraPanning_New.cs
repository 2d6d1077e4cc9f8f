/*
 * Pans the map camera horizontally with inertia. Drags add to a force, and each frame the target x
 * is the current x minus that force, clamped to the move range, while y is kept. The camera then
 * eases toward the target at Time.deltaTime times 20. The force is cut to a tenth per frame while
 * a finger is down and loses 5% per frame otherwise.
 */
using UnityEngine;
using TorreDor;

namespace TorreDor
{
    public class WorldMapCameraPanning_New : MonoBehaviour
    {
        float _sensitivity = 32;
        float _friction = 0.05f;
        public float _lowerMinPosition = -10;
        public float _upperMaxPosition = 60;
        float _fixedZPosition = -10;
        float _force;

        bool fingerDown;

        public bool receiveInput { get; set; }

        Vector3 _idealPos;

        void Awake()
        {
            receiveInput = true;
            //定格在当前位置
            _idealPos = transform.localPosition;
        }

        void OnDrag(DragGesture dragGesture)
        {
            // The delta is scaled by screen width, so a drag across the whole screen adds 32. A
            // positive x drag moves the camera toward lower x, because Update subtracts the force.
            if (receiveInput && !UICamera.isOverUI && dragGesture.State != GestureRecognitionState.Ended)
                _force += dragGesture.DeltaMove.x / Screen.width * _sensitivity;
        }

        void OnFingerDown(FingerDownEvent e)
        {
            fingerDown = true;
        }

        void OnFingerUp(FingerUpEvent e)
        {
            fingerDown = false;
        }

        public void TeleportTo(Vector3 worldPos)
        {
            Vector3 localPos = gameObject.transform.parent.InverseTransformPoint(worldPos);
            transform.localPosition = ConstrainToMoveArea(localPos);
        }

        public void FlyTo(Vector3 worldPos)
        {
        }


        public Vector3 ConstrainToMoveArea(Vector3 p)
        {
            // y is kept at the camera's current height, so TeleportTo only changes x, within the
            // limits, and sets z to -10.
            p.y = transform.localPosition.y; // constrain to horizontal line

            // limit horizontal position
            p.x = Mathf.Clamp(p.x, _lowerMinPosition, _upperMaxPosition);

            // remove the z component of the worldspace position
            p.z = _fixedZPosition;

            return p;
        }

        void Update()
        {
            // update position on X axis
            _idealPos.x = Mathf.Clamp(transform.localPosition.x - _force, _lowerMinPosition, _upperMaxPosition);

            // update position on Y axis
            _idealPos.y = transform.localPosition.y;

            // interpolate to the new position
            transform.localPosition = Vector3.Lerp(transform.localPosition, _idealPos, Time.deltaTime * 20f);

            // fingerlift cancels update
            if (fingerDown)
            {
                _force *= 0.1f;
            }
            else
            {
                _force *= (1.0f - _friction);
            }
        }
    }
}
