/*
 * Fires a lightning bolt from this effect's position to each target coordinate, one bolt per
 * fixed-update step. Init reads the options and starts the coroutine. Each bolt is cloned from the
 * first child, which Awake keeps as a hidden template.
 */
namespace TorreDor
{
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;

    public class RainbowElectricEffectView : EffectView
    {
        private Color targetColor = Color.magenta;

        private Vector3 targetPosition;

        private List<Vector3> targetPositions;

        private GameObject lightningBoltPrefab;

        void Awake()
        {
            // Copies of this template are what Process spawns.
            lightningBoltPrefab = transform.GetChild(0).gameObject;
            lightningBoltPrefab.SetActive(false);
        }

        public override void Init(IDictionary<string, object> options)
        {
            // Without coordinates no bolts are spawned.
            if (options.ContainsKey("coordinates"))
            {
                // "as" gives null for any other type, and Process would then fail on Count.
                targetPositions = options["coordinates"] as List<Vector3>;

                if (options.ContainsKey("color"))
                {
                    targetColor = (Color)options["color"];
                }

                StartCoroutine(Process());
            }
        }

        private IEnumerator Process()
        {
            for (int i = 0; i < targetPositions.Count; i++)
            {
                targetPosition = targetPositions[i] + offset;
                GameObject line = Instantiate(lightningBoltPrefab);
                line.transform.position = gameObject.transform.position;

                LightningBolt lightning = line.GetComponent<LightningBolt>();
                // The bolt receives the target as an offset from its own start point, not a world
                // position.
                var target = targetPosition - line.transform.position;
                lightning.SetTargetPos(target);

                line.SetActive(true);
                // Spreads the bolts out in time, e.g. three targets take three physics steps.
                yield return new WaitForFixedUpdate();
            }
        }
    }
}
