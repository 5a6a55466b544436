/*
 * Keeps an arrow on screen that points toward a REUnit while the unit is off screen or behind the
 * camera, and fades the arrow as the player moves away from the unit. Init sets the target and
 * Awake caches the screen rectangle in pixels. Each Update clamps the target's screen position to
 * the screen edges and rotates the arrow. The pointer destroys itself once it has no target.
 */
using UnityEngine;
using UnityEngine.UI;
using Norvelia.Core.Client.Extensions;
using Norvelia.Core.Client.Utilities;

public class HUDEnemyPointer : MonoBehaviour
{
        public Image Image_Arrow;
        public RectTransform Rect_Arrow;

        private REUnit Target;
        private Rect ScreenRect;

        /// <summary>
        /// Squared distance at which the arrow's alpha reaches zero. It is compared against
        /// sqrMagnitude, so no square root is needed.
        /// </summary>
        private float MaxSqrDistance = 5400.0f;
        
        public void Init(REUnit unit)
        {
            Target = unit;
        }

        private void Awake()
        {
            // Cached once, so a later change in screen size is not picked up.
            ScreenRect = new Rect(0, 0, Screen.width, Screen.height);
        }

        private void Update()
        {
            if (Target == null)
            {
                Destroy(gameObject);
                return;
            }

            float d = (Player.Object.CachedTransform.position - Target.CachedTransform.position).sqrMagnitude;
            Vector3 pos = Camera.main.WorldToScreenPoint(Target.CachedTransform.position);
            // Behind the camera the projected point comes out mirrored through the screen centre.
            if (pos.z < 0) pos = new Vector3(ScreenRect.width - pos.x, ScreenRect.height - pos.y, pos.z);

            // WorldToScreenPoint gives pixel coordinates, so this checks them against the full
            // screen rect; a point behind the camera is never on screen.
            if (pos.z < 0 || !ScreenRect.Contains(pos))
            {
                // Alpha falls linearly with squared distance. At d = 1350 it is 1 - 1350/5400 =
                // 0.75, and it reaches 0 at 5400.
                Image_Arrow.SetAlpha(1.0f - (d / MaxSqrDistance), false);

                // Pins the arrow to the nearest point on the screen edge. Clamping to width and
                // height works because ScreenRect starts at 0,0.
                Rect_Arrow.position = new Vector3
                (
                    Mathf.Clamp(pos.x, ScreenRect.x, ScreenRect.width),
                    Mathf.Clamp(pos.y, ScreenRect.y, ScreenRect.height),
                    0
                );

                // Vector3.Angle gives an unsigned angle between the player-to-target direction and
                // world forward. The sign turns negative when the target has a greater x, so the
                // arrow's z rotation turns clockwise toward it.
                float a = Vector3.Angle((Target.CachedTransform.position - Player.Object.CachedTransform.position), Vector3.forward) * (Target.CachedTransform.position.x > Player.Object.CachedTransform.position.x ? -1f : 1f);
                Rect_Arrow.eulerAngles = new Vector3(0, 0, a);
            }
            else
            {
                // The arrow is hidden while the target is visible on screen.
                Image_Arrow.SetAlpha(0, false);
            }
        }
}
