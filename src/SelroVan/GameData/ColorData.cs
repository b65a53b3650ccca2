/*
 * Defines a color record with 0–255 RGB channels, a color-dodge flag, a name and a scaled cubemap
 * intensity. Its two helpers turn the stored integers into Unity values. ColorsDB pairs these
 * records with the colors table at version 1.
 */
using UnityEngine;

namespace SelroVan.GameData
{
    public class ColorData : AbstractData
    {
        [DataAttribute(code = 1, name = "red")] public readonly int red;
        [DataAttribute(code = 2, name = "green")] public readonly int green;
        [DataAttribute(code = 3, name = "blue")] public readonly int blue;

        [DataAttribute(code = 4, name = "color_dodge")]
        public readonly bool colorDodge;

        [DataAttribute(code = 5, name = "name")] public readonly string name;


        [DataAttribute(code = 6, name = "cubemap_intensity")]
        public readonly int cubemapIntensity;

        public Color GetColor()
        {
            // Each channel is divided by 255f, so red 255, green 128, blue 0 gives about (1,
            // 0.502, 0), and alpha takes Color's default of 1.
            return new Color(red/255f, green/255f, blue/255f);
        }

        public float GetCubemapIntensity()
        {
            // Intensity is stored multiplied by 10000, so a stored 15000 returns 1.5f.
            return cubemapIntensity/10000f;
        }
    }

    public class ColorsDB : AbstractDB<ColorsDB, ColorData>
    {
        public override int GetVersion()
        {
            return 1;
        }

        public override string GetTableName()
        {
            return "colors";
        }
    }
}
