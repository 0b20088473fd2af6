/*
 * Central holder of shared entity assets: per-profession human models and portrait textures in
 * male and female variants, sound clip arrays per activity, particle prefabs and projectile
 * models. It has no logic; like the other managers it is reached through
 * AManager<EntityAssetManager>.getInstance(), and callers read its public fields directly.
 */
using UnityEngine;

/// <summary>
/// Models and images cover the same sixteen professions, each as an _M/_F pair, so a new profession
/// needs entries in both lists to stay in step. Nothing in this class assigns any field, so their
/// values come entirely from outside this code.
/// </summary>
public class EntityAssetManager : AManager<EntityAssetManager>
{
    // Civilian models:
    public Transform humanAdventurerModel_M;
    public Transform humanAdventurerModel_F;
    public Transform humanArcherModel_M;
    public Transform humanArcherModel_F;
    public Transform humanBlacksmithModel_M;
    public Transform humanBlacksmithModel_F;
    public Transform humanBuilderModel_M;
    public Transform humanBuilderModel_F;
    public Transform humanCarpenterModel_M;
    public Transform humanCarpenterModel_F;
    public Transform humanEngineerModel_M;
    public Transform humanEngineerModel_F;
    public Transform humanFarmerModel_M;
    public Transform humanFarmerModel_F;
    public Transform humanForagerModel_M;
    public Transform humanForagerModel_F;
    public Transform humanFishermanModel_M;
    public Transform humanFishermanModel_F;
    public Transform humanHerderModel_M;
    public Transform humanHerderModel_F;
    public Transform humanInfantryModel_M;
    public Transform humanInfantryModel_F;
    public Transform humanMinerModel_M;
    public Transform humanMinerModel_F;
    public Transform humanStoneMasonModel_M;
    public Transform humanStoneMasonModel_F;
    public Transform humanTailorModel_M;
    public Transform humanTailorModel_F;
    public Transform humanTraderModel_M;
    public Transform humanTraderModel_F;
    public Transform humanWoodChopperModel_M;
    public Transform humanWoodChopperModel_F;
    /// <summary>
    /// The only model without gender variants, and it has no matching portrait texture.
    /// </summary>
    public Transform humanMerchantModel;

    // Civilian Images:
    public Texture2D imageAdventurer_M;
    public Texture2D imageAdventurer_F;
    public Texture2D imageArcher_M;
    public Texture2D imageArcher_F;
    public Texture2D imageBlacksmith_M;
    public Texture2D imageBlacksmith_F;
    public Texture2D imageBuilder_M;
    public Texture2D imageBuilder_F;
    public Texture2D imageCarpenter_M;
    public Texture2D imageCarpenter_F;
    public Texture2D imageEngineer_M;
    public Texture2D imageEngineer_F;
    public Texture2D imageFarmer_M;
    public Texture2D imageFarmer_F;
    public Texture2D imageForager_M;
    public Texture2D imageForager_F;
    public Texture2D imageFisherman_M;
    public Texture2D imageFisherman_F;
    public Texture2D imageHerder_M;
    public Texture2D imageHerder_F;
    public Texture2D imageInfantry_M;
    public Texture2D imageInfantry_F;
    public Texture2D imageMiner_M;
    public Texture2D imageMiner_F;
    public Texture2D imageStoneMason_M;
    public Texture2D imageStoneMason_F;
    public Texture2D imageTailor_M;
    public Texture2D imageTailor_F;
    public Texture2D imageTrader_M;
    public Texture2D imageTrader_F;
    public Texture2D imageWoodChopper_M;
    public Texture2D imageWoodChopper_F;
    

    // SFX:

    // Resource Gathering:
    public AudioClip[] treeChoppingSFX;
    /// <summary>
    /// Each sound slot is an array, so one action can have several clips; this class does not
    /// choose between them.
    /// </summary>
    public AudioClip[] stumpRemoveSFX;
    public AudioClip[] bushRemoveSFX;
    public AudioClip[] miningSFX;
    public AudioClip[] farmingSFX;

    // Equipment:
    public AudioClip[] archerySFX;
    public AudioClip[] meleeSFX;

    // Other:
    public AudioClip[] fishingSFX;
    public AudioClip[] hammeringSFX;

    // Particles:
    public Transform sleepParticles;
    public Transform miningParticles;

    // Projectile Models:
    public Transform humanArrow;
    /// <summary>
    /// Three separate projectile prefabs, one each for human, goblin and fire arrows.
    /// </summary>
    public Transform goblinArrow;
    public Transform fireArrow;
}
