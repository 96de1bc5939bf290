using UnityEngine;

/// <summary>
/// The hub's buildings, one per block of Key_Data.upgrades: the five colours (13 upgrades each,
/// from 0), the economy block (13, from 65) and the start block (12, from 78). Each looks as far
/// built as the share of its block that has been bought.
/// </summary>
public class Base_Buildings : MonoBehaviour
{
    [SerializeField] private SpriteRenderer[] buildings;
    /// <summary>
    /// Every look of every building, stagesPerBuilding in a row per building, from nothing bought
    /// to all bought.
    /// </summary>
    [SerializeField] private Sprite[] buildingStages;
    [SerializeField] private int stagesPerBuilding = 4;

    private readonly int[] blockStarts = { 0, 13, 26, 39, 52, 65, 78 };
    private readonly int[] blockSizes = { 13, 13, 13, 13, 13, 13, 12 };

    void Start()
    {
        UpdateBuildingsLook();
    }

    public void UpdateBuildingsLook()
    {
        for (int b = 0; b < buildings.Length; b++)
        {
            int bought = 0;
            for (int i = blockStarts[b]; i < blockStarts[b] + blockSizes[b]; i++)
            {
                if (GM.key_Data.upgrades[i]) bought++;
            }
            int stage = bought * (stagesPerBuilding - 1) / blockSizes[b];
            buildings[b].sprite = buildingStages[b * stagesPerBuilding + stage];
        }
    }
}
