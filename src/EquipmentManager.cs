/// <summary>
/// Names the equipment items of the five marine classes, in two tiers of five pieces each, fifty
/// values in all. Worked from the saved-index rule: a tier-2 item (tier 1 in the formula) for the
/// third class (2) and the fourth piece (3) gives 1*25 + 2*5 + 3 = 38, which is
/// GrenadierLeggingsT2.
/// </summary>
public static class EquipmentManager
{
    // Saved as int: tier 1 then tier 2, five pieces per class in class order, so index = tier*25 + class*5 + piece.
    public enum EquipmentIndexes
    {
        LeaderHelmet, LeaderChestplate, LeaderVambraces, LeaderLeggings, LeaderPack,
        ScoutHelmet, ScoutChestplate, ScoutVambraces, ScoutLeggings, ScoutPack,
        GrenadierHelmet, GrenadierChestplate, GrenadierVambraces, GrenadierLeggings, GrenadierPack,
        SupportHelmet, SupportChestplate, SupportVambraces, SupportLeggings, SupportPack,
        EngineerHelmet, EngineerChestplate, EngineerVambraces, EngineerLeggings, EngineerPack,
        LeaderHelmetT2, LeaderChestplateT2, LeaderVambracesT2, LeaderLeggingsT2, LeaderPackT2,
        ScoutHelmetT2, ScoutChestplateT2, ScoutVambracesT2, ScoutLeggingsT2, ScoutPackT2,
        GrenadierHelmetT2, GrenadierChestplateT2, GrenadierVambracesT2, GrenadierLeggingsT2, GrenadierPackT2,
        SupportHelmetT2, SupportChestplateT2, SupportVambracesT2, SupportLeggingsT2, SupportPackT2,
        EngineerHelmetT2, EngineerChestplateT2, EngineerVambracesT2, EngineerLeggingsT2, EngineerPackT2
    }
}
