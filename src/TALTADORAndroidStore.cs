/*
 * Holds the product id strings for the store. They match the ids whose prices TALTADORAndroidIAP
 * loads, and Unlock_All_Packs is the id that ProcessPurchase logs as the all-groups purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class TALTADORAndroidStore
{
    public const string Colors_Palette  = "colors.palette";
    public const string Animals_Pack = "animals.pack";
    public const string Geometry_Pack = "geometry.pack";
    public const string Matryoshka_Pack = "matryoshka.pack";
    public const string Mandala_Pack = "mandala.pack";
    public const string Unlock_All_Packs = "unlock.all.packs";
    public const string Christmas_Pack = "christmas.pack";
    public const string Sea_Pack = "sea.pack";
    public const string Florals_Pack = "florals.pack";
    public const string Animals2_Pack = "animals2.pack";
    public const string Paintings_Pack = "paintings.pack";
    public const string Mandala2_Pack = "mandala2.pack";


    public int GetVersion()
    {
        return 0;
    }
}
