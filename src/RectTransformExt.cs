/*
 * Moves a RectTransform's pivot to a world point without moving what it shows, and reads the pivot
 * back as a world point.
 */
using UnityEngine;

namespace SolreTec.Tower {
public static class RectTransformExt {
 
    public static Vector3 GetPivotInWorldSpace(this RectTransform source) {
        var pivotPixelOffset = new Vector2(source.rect.xMin + source.pivot.x * source.rect.width, 
                                        source.rect.yMin + source.pivot.y * source.rect.height);
        return source.TransformPoint(new Vector3(pivotPixelOffset.x, pivotPixelOffset.y, 0));
    }
 
    public static void SetPivotInWorldSpace(this RectTransform source, Vector3 pivot) {
        // With width 100, height 40 and pivot (0.5, 0.5), local point (50, 20) normalizes to (1,
        // 1). The pivot change (0.5, 0.5) scaled by size gives (50, 20), and the position shifts
        // by that so the graphic stays put.
        pivot = source.InverseTransformPoint(pivot);
        var normalizedPivot = new Vector2((pivot.x - source.rect.xMin) / source.rect.width,
                                          (pivot.y - source.rect.yMin) / source.rect.height);
        var adjustments = normalizedPivot - source.pivot;
        adjustments.Scale(source.rect.size);
 
        var pos = source.position + source.TransformVector(adjustments);
 
        source.pivot = normalizedPivot;
        source.position = pos;
    }
}
}
