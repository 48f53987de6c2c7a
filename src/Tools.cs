/*
 * Cloning helpers that set a copy's local transform after parenting it, and a
 * milliseconds-to-clock formatter.
 */
using UnityEngine;

namespace XUtils
{
    public static class Tools
    {
        public static GameObject instantiateUI(GameObject prefab, Transform parent, Vector3 localPos)
        {
            return Instantiate(prefab, parent, localPos);
        }

        public static GameObject Instantiate(Object prefab, Transform parent, Vector3 localPos)
        {
            return Instantiate(prefab, parent, localPos, Quaternion.identity, Vector3.one);
        }

        public static GameObject Instantiate(Object prefab, Transform parent, Vector3 localPos, Quaternion localRot, Vector3 localScale)
        {
            // The prefab must be a GameObject, since the clone is cast to one. The local position,
            // rotation and scale then replace the prefab's own, relative to the parent.
            GameObject obj = (GameObject)Object.Instantiate(prefab, parent);
            obj.transform.localPosition = localPos;
            obj.transform.localRotation = localRot;
            obj.transform.localScale = localScale;
            return obj;
        }

        public static RectTransform InstantiateRectTransform(RectTransform item, Transform parent, Vector2 anchoredPos, Vector3 localScale)
        {
            // Cloning a RectTransform copies its whole GameObject, and the returned copy's
            // anchored position and scale are then set.
            RectTransform trans = (RectTransform)Object.Instantiate(item, parent);
            trans.anchoredPosition = anchoredPos;
            trans.localScale = localScale;
            return trans;
        }

        /// <summary>
        /// Milliseconds as "hh:mm:ss"; a negative time shows as 00:00:00.
        /// </summary>
        public static string convertToHourTime(int ms)
        {
            // For example, 3,725,000 ms gives 3725 s, shown as "01:02:05". Hours are not wrapped,
            // so 100 hours shows as "100".
            int seconds = ms > 0 ? ms / 1000 : 0;
            return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
        }
    }
}
