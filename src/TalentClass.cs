public static class TalentClass
{
    /// <summary>
    /// Slots of the array TalentManager.GetTalentModifiers returns. Each comment names the talent(s).
    /// </summary>
    public enum Modifiers
    {
        None = 0,
        ArmorPenetration = 1,           // Flak Cannon
        HitChanceBonus = 2,             // Scoped
        TargetActionReduction = 3,      // Pincer
        ArmorShred = 4,                 // Point Blank
        ActionPerAttack = 5,            // Servo Booster
        HeadshotDamageReduction = 6,    // Armored Faceplate
        WingItChance = 7,               // Wing It
        MeleeDamageImmunity = 8,        // Mobility
        MechanicalDamageBonus = 9,      // Stun Shots
        Plating = 10,                   // Second Skin (EC: on a 20 % roll)
        HardenedPlating = 11,           // item mitigation (EC), no talent
        CritImmunity = 12,              // Ablative Armor (EC: kinetic, thermal, energy)
        MeleeDamageBonus = 13,          // Hulk (GC: explosive melee)
        ArmorDestruction = 14,          // Smelter Rounds
        MedkitBonus = 15,               // Field Medic (UA)
        MaxHealthReduction = 16,        // Shark Rounds
        FragBonus = 17,                 // Frag It (UA)
        AmmoCrateDoubled = 18,          // Pass the Ammunition (UA)
        HourglassEnemyAction = 19,      // Sands of Time (UA)
        CursedDiceHitBonus = 20,        // Jinx (UA)
        LowAmmoPenaltyImmunity = 21,    // Controlled Bursts
        LaserDamageBonus = 22,          // Laser Leader
        HeadshotCritDamageBonus = 23,   // Penetrator
        SplashRadiusBonus = 24,         // Boomer
        TargetAccuracyReduction = 25,   // Suppressing Fire
        HardenedExoshell = 26,          // Hardened Shell
        HardenedExoshellMax = 27,       // Hardened Shell
        RangeBonus = 28,                // Visor Tech (GC)
        ThermalResistance = 29,         // Deflector Shield (EC: talent mitigation)
        HeroicMove = 30,                // (EC: no damage), no talent
        CenterMassAccuracyBonus = 31,   // Mass Fire
        CenterMassStatPenalty = 32,     // Shotgun Surgeon
        HeadshotMassiveDamageChance = 33, // Brain Drain
        Evasion = 34,                   // Wired Reflexes, Stealthy (EC: ranged only)
        ChainExplosions = 35,           // Chainsplosion
        DoorOpenAttackBonus = 36,       // Killer Instinct
        EmergencyStimHealth = 37,       // Emergency Stim
        ImproviseAndAdapt = 38,         // Improvise and Adapt
        FriendlySplashImmunity = 39,    // Smart Bombs
        ThreatReduction = 40,           // Stealthy
        Redoubt = 41,                   // Vigilance (EC: guard mitigation 1 + this)
        SightRangeBonus = 42,           // Visor Tech
        CounterFire = 43,               // Sentry (GC)
        TargetPainting = 44             // Target Painting (GC)
    }

    public const int modifierCount = 45;
}
