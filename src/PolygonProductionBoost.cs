using UnityEngine;

/// <summary>
/// Control of the map: each region weighs its magnitude squared, as Polygon's debug labels do.
/// </summary>
public class PolygonProductionBoost {

    /// <summary>
    /// The player's share of all regions, in whole percent.
    /// </summary>
    public static int getControlPercent(Player player) {
        float total = 0;
        float controlled = 0;
        foreach (Map.Polygon polygon in Object.FindObjectsOfType<Map.Polygon>()) {
            total += polygon.magnitude * polygon.magnitude;
            if (polygon.getControllingPlayer() == player) {
                controlled += polygon.magnitude * polygon.magnitude;
            }
        }
        return total > 0 ? (int) (100 * controlled / total) : 0;
    }
}
