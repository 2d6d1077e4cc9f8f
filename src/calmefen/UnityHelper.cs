/*
 * GameObject hierarchy helpers: moving an object under a new parent, clearing a parent's
 * children (for grids that are rebuilt), and restoring the shaders of a loaded object.
 */
using UnityEngine;

namespace calmefen
{
    public static class UnityHelper
    {
        /// <summary>
        /// Keeps the child's world position, rotation and scale; a null parent moves it to the
        /// scene root.
        /// </summary>
        public static void ChangeParent(GameObject child, GameObject parent)
        {
            child.transform.SetParent(parent != null ? parent.transform : null, true);
        }

        /// <summary>
        /// Keeps the child's local position, rotation and scale, so it takes the same place
        /// relative to the new parent as it had to the old one.
        /// </summary>
        public static void ChangeParentLocalPosition(GameObject child, GameObject parent)
        {
            child.transform.SetParent(parent != null ? parent.transform : null, false);
        }

        public static void AttachGameObjectAsChild(this GameObject child, GameObject parent)
        {
            ChangeParentLocalPosition(child, parent);
        }

        /// <summary>
        /// Objects loaded from an asset bundle can lose their shaders; each renderer's material
        /// (inactive children too) is given back the shader of the same name found here.
        /// </summary>
        public static void ResetShader(this GameObject obj)
        {
            foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>(true))
            {
                Material material = renderer.material;
                if (material != null && material.shader != null)
                {
                    material.shader = Shader.Find(material.shader.name);
                }
            }
        }

        /// <summary>
        /// Destroys every child. Destroy takes effect at the end of the frame, so the children are
        /// first detached and childCount is 0 at once.
        /// </summary>
        public static void RemoveChildren(GameObject parent)
        {
            Transform t = parent.transform;
            for (int i = t.childCount - 1; i >= 0; i--)
            {
                GameObject child = t.GetChild(i).gameObject;
                child.transform.SetParent(null, false);
                Object.Destroy(child);
            }
        }
    }
}
