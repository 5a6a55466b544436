using UnityEngine;
using UnityEngine.UI;

namespace Norvelia.Core.Client.Extensions
{
    /// <summary>
    /// Small helpers for game objects and uGUI graphics.
    /// </summary>
    public static class ClientExtensions
    {
        /// <summary>
        /// Tags a game object with an int (e.g. a list row with the id of what it shows).
        /// </summary>
        public static void SetId(this GameObject obj, int id)
        {
            ObjectId tag = obj.GetComponent<ObjectId>();
            if (tag == null) tag = obj.AddComponent<ObjectId>();
            tag.Id = id;
        }

        /// <summary>
        /// The int set with SetId, or 0 when none was set.
        /// </summary>
        public static int GetId(this GameObject obj)
        {
            ObjectId tag = obj.GetComponent<ObjectId>();
            return tag == null ? 0 : tag.Id;
        }

        /// <summary>
        /// Sets the alpha of the graphic's color, and of every graphic below it when
        /// includeChildren is set.
        /// </summary>
        public static void SetAlpha(this Graphic graphic, float alpha, bool includeChildren = false)
        {
            if (graphic == null) return;
            if (includeChildren)
            {
                foreach (Graphic g in graphic.GetComponentsInChildren<Graphic>(true))
                    SetOwnAlpha(g, alpha);
            }
            else
            {
                SetOwnAlpha(graphic, alpha);
            }
        }

        static void SetOwnAlpha(Graphic graphic, float alpha)
        {
            Color c = graphic.color;
            c.a = alpha;
            graphic.color = c;
        }
    }

    /// <summary>
    /// The component that holds the id of SetId / GetId (cloned with the object).
    /// </summary>
    public class ObjectId : MonoBehaviour
    {
        public int Id;
    }
}
