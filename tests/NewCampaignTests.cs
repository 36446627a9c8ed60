/*
 * Drives a new campaign through scripted input on a TestGame started at the main menu, then checks
 * the ship interior's ShipDeckSelection roster, the Save.bum text and the screen dump from
 * GameHost.Show. NewCampaign fills in the commander fields and starts the game. Reload restarts
 * the main menu and presses Load, so each test's second half reads back, through the shared save
 * folder, what its first half saved. Every test disposes its TestGame, and most end by requiring
 * game.Faults to be empty, so any fault logged during the run fails them.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A new campaign from the main menu into the ship interior: the crew, the character sheet, portraits, recruits, the hangar.</summary>
public class NewCampaignTests
{
    /// <summary>The menu's commander Ada Vance "Hawk", a Scout, at the difficulty one step above Normal (Hard).</summary>
    static ShipDeckSelection NewCampaign(TestGame game)
    {
        // The class and difficulty buttons are each clicked exactly once, and the Scout, armour
        // and credit checks in the tests rely on that. The final wait 4 gives the ship interior
        // time to load; without it GameObject.Find would return null and the GetComponent call
        // would throw.
        game.Run("click CommanderGivenNameInput", "type Ada", "click CommanderSurnameInput", "type Vance", "click CommanderCallsignInput",
            "type Hawk", "click CommanderClassButton", "click DifficultyButton", "click NewGameButton", "wait 4");
        return GameObject.Find("_Ship_Menu_Buttons").GetComponent<ShipDeckSelection>();
    }

    // Two PNG files of one colour each, made for these tests.
    const string RedPng4x3 = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAADCAIAAAA7ljmRAAAAEElEQVR4nGP4z8AARww4OQD1MQv1NXv7ggAAAABJRU5ErkJggg==";
    /// <summary>
    /// The portrait test writes both images into the portrait folder, and it expects them back from
    /// the loader as sprites of 4 by 3 and 8 by 8, in that order.
    /// </summary>
    const string BluePng8x8 = "iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAIAAABLbSncAAAAEElEQVR4nGNgYPiPAw0pCQCpcD/BFMrqcwAAAABJRU5ErkJggg==";

    /// <summary>
    /// Save.bum sits directly in game.SaveFolder, and each call reads the file again, so a check
    /// made after a later save sees the new contents.
    /// </summary>
    static string SaveText(TestGame game) { return File.ReadAllText(Path.Combine(game.SaveFolder, "Save.bum")); }

    static ShipDeckSelection Reload(TestGame game)
    {
        // Restarting at the main menu drops the current scene, and Load rebuilds the ship interior
        // from Save.bum, so the ShipDeckSelection returned is a new object. Callers reassign sds
        // for this reason, since old roster references would point at the discarded scene.
        GameHost.Start("mainMenu");
        game.Run("click LoadGameButton", "wait 1");
        return GameObject.Find("_Ship_Menu_Buttons").GetComponent<ShipDeckSelection>();
    }

    [Fact]
    public void NewCampaignGivesFourMarinesLedByTheMenusCommander()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            ShipDeckSelection sds = NewCampaign(game);
            // Index 0 holds the commander; the other three marines are only required to have a
            // non-empty surname, so their exact names are not fixed by the test.
            Assert.Equal(4, sds.marineRoster.Length);
            UnitClass commander = sds.marineRoster[0].GetComponent<UnitClass>();
            Assert.True(commander.isCommander);
            Assert.Equal(("Ada", "Vance", "Hawk", "Scout"), (commander.givenName, commander.surName, commander.callsign, commander.className));
            // A Scout's base armour is 1, Hard adds nothing; health 4 + 0.
            Assert.Equal((1, 1, 4), (commander.armorRating, sds.marineRoster[0].armor, commander.maximumHealth));
            Assert.All(sds.marineRoster.Skip(1), u => Assert.False(string.IsNullOrEmpty(u.GetComponent<UnitClass>().surName)));
            // The menu's _PersistCommanderData object must not outlive the move into the ship
            // interior once the commander carries its values.
            Assert.Null(GameObject.Find("_PersistCommanderData"));
            // On Hard the recruit cost shown is ₹1,000, the same amount the recruit test spends
            // out of 1,500 credits.
            Assert.Contains("₹1,000 Recruit Cost", GameHost.Show());
            string save = SaveText(game);
            // The save must already hold the new campaign before any Save click: the game mode,
            // four marine records, the commander's given name and the first ship's name.
            Assert.Contains("GameMode 2", save);
            Assert.Contains("MarineData 4", save);
            Assert.Contains("givenName Ada", save);
            Assert.Contains("ShipName0 I.S.S. Delhi", save);
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void TalentTakenOnTheSheetIsKeptAfterSaveAndLoad()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            ShipDeckSelection sds = NewCampaign(game);
            // The level is set directly on the component; level 1 opens the first tier, while at
            // level 0 the sheet refuses every talent, as the next test shows.
            sds.marineRoster[0].GetComponent<UnitClass>().level = 1;
            game.Run("click CharacterSheetButton", "click Talent11Button");
            // Talent11 maps to talentList[0], and the confirmation is wrapped in the Scout class
            // colour.
            Assert.Contains("TalentMessageText: <color=" + TextCodes.scoutClassColorHex + ">Scoped taken!</color>", GameHost.Show());
            game.Run("click TalentMessageOkButton", "click SaveGameButton", "wait 1");
            // The taken talent is written to the save as the line "talent11 True".
            Assert.Contains("talent11 True", SaveText(game));

            sds = Reload(game);
            // The commander is found by its flag rather than by index 0, so the check holds
            // whatever order the roster is rebuilt in; the Scout helmet shows that the class
            // armour came back along with the talent.
            Unit commander = sds.marineRoster.First(u => u.GetComponent<UnitClass>().isCommander);
            Assert.True(commander.GetComponent<TalentManager>().talentList[0].talentTaken);
            Assert.Equal("Scout_Helmet", commander.GetComponent<ArmourManager>().currentHEAD.GetComponent<ArmorLoadout>().callsign);
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void SheetTakesOneTalentPerTierAndOnlyTiersTheLevelReached()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            ShipDeckSelection sds = NewCampaign(game);
            TalentManager tm = sds.marineRoster[0].GetComponent<TalentManager>();
            game.Run("click CharacterSheetButton", "click Talent11Button");
            Assert.False(tm.talentList[0].talentTaken);   // level 0: no tier open

            sds.marineRoster[0].GetComponent<UnitClass>().level = 1;
            // At level 1, Talent21 from the second tier is still refused, Talent11 is taken, and
            // confirming its message closes the sheet.
            game.Run("click Talent21Button", "click Talent11Button", "click TalentMessageOkButton");
            Assert.Null(GameObject.Find("CharacterSheetPanel"));
            // The sheet has to be reopened after the confirmation closed it. Talent12 shares a
            // tier with Talent11, so it is refused, leaving only the first of the first three
            // entries taken.
            game.Run("click CharacterSheetButton", "click Talent12Button");
            Assert.Equal(new[] { true, false, false }, tm.talentList.Take(3).Select(t => t.talentTaken));
            // A taken talent keeps its highlighter on the reopened sheet.
            Assert.NotNull(GameObject.Find("TalentHighlighter11"));
        }
    }

    [Fact]
    public void HoveringATalentShowsItsDescriptionUntilThePointerLeaves()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            NewCampaign(game);
            // Hovering alone, without a click, shows the description in the class colour together
            // with that talent's highlighter.
            game.Run("click CharacterSheetButton", "hover Talent42Button");
            Assert.Contains("SelectedTalentDescription: <color=" + TextCodes.scoutClassColorHex + ">", GameHost.Show());
            Assert.NotNull(GameObject.Find("TalentHighlighter42"));
            // Moving the pointer onto the close button counts as leaving the talent, so both the
            // description and the highlighter are removed.
            game.Run("hover CloseCharacterSheetButton");
            Assert.DoesNotContain("SelectedTalentDescription", GameHost.Show());
            Assert.Null(GameObject.Find("TalentHighlighter42"));
        }
    }

    [Fact]
    public void PortraitsComeFromTheFolderAndTheChosenOneIsSaved()
    {
        // The game starts in shipInteriorView rather than the main menu so that the folder search
        // finds exactly one Portraits folder; Single throws if there are none or several.
        using (TestGame game = new TestGame("shipInteriorView"))
        {
            // The ship's portrait loader makes its folder when missing; the files go there before the campaign starts.
            string folder = Directory.GetDirectories(game.ConfigHome, "Portraits", SearchOption.AllDirectories).Single();
            File.WriteAllBytes(Path.Combine(folder, "a.png"), System.Convert.FromBase64String(RedPng4x3));
            File.WriteAllBytes(Path.Combine(folder, "b.png"), System.Convert.FromBase64String(BluePng8x8));
            // The loader must skip a non-image file, which is why its sprites hold only the two
            // PNGs.
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a portrait");
            // The main menu is started again so that the new campaign is created with the files
            // already in place.
            GameHost.Start("mainMenu");
            ShipDeckSelection sds = NewCampaign(game);

            ResourceLoader loader = GameObject.Find("_ResourceLoader").GetComponent<ResourceLoader>();
            Assert.Equal(new[] { (4f, 3f), (8f, 8f) }, loader.sprites.Select(s => (s.rect.width, s.rect.height)));
            // P_2 pairs with sprites[1], the second image. Picking it closes the selection panel
            // and stores "P_2" on the commander.
            game.Run("click ChangePortraitButton", "click P_2");
            Assert.Null(GameObject.Find("PortraitSelectionPanel"));
            Assert.Equal("P_2", sds.marineRoster[0].GetComponent<UnitClass>().portrait);
            Assert.Same(loader.sprites[1], sds.currentPortraitImage.sprite);
            // The next marine has no portrait chosen, so the image shows no sprite; going back
            // restores the commander's sprite.
            game.Run("click NextMarineButton");
            Assert.Null(sds.currentPortraitImage.sprite);
            game.Run("click PreviousMarineButton");
            Assert.Same(loader.sprites[1], sds.currentPortraitImage.sprite);
            // The label counts from 1, so the commander appears as 1 of 4.
            Assert.Contains("SelectedMarineLabel: 1/4 Scout: Ada Vance", GameHost.Show());
            // Pressing Previous on the first marine wraps around to the last, at index 3.
            game.Run("click PreviousMarineButton", "click CharacterSheetButton");
            Assert.Equal(3, sds.marineRosterIndex);
            Assert.Contains("ClassTalentLabel: <color=", GameHost.Show());
            game.Run("click CloseCharacterSheetButton", "click SaveGameButton", "wait 1");

            sds = Reload(game);
            Assert.Equal("P_2", sds.marineRoster.First(u => u.GetComponent<UnitClass>().isCommander).GetComponent<UnitClass>().portrait);
            // Only the two image files produce buttons, so no P_3 exists after the reload and
            // notes.txt never became a portrait.
            Assert.Null(GameObject.Find("P_3"));
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void RecruitIsPaidAndJoinsTheSaveAndIsRefusedWhenCreditsAreShort()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            ShipDeckSelection sds = NewCampaign(game);
            game.Run("click RecruitButton", "wait 1", "click RecruitButton", "wait 1", "click SaveGameButton", "wait 1");
            // Hard: 1,500 credits, a recruit costs 1,000, so the second one is refused.
            Assert.Equal(5, sds.marineRoster.Length);
            // The recruit is appended at index 4 with a generated surname.
            Assert.False(string.IsNullOrEmpty(sds.marineRoster[4].GetComponent<UnitClass>().surName));
            Assert.Contains("MarineData 5", SaveText(game));
            Assert.Contains("Credits 500", SaveText(game));
            // Reload builds the roster from the save, so a count of five shows the recruit was
            // written to the file and not only held in memory.
            Assert.Equal(5, Reload(game).marineRoster.Length);
        }
    }

    [Fact]
    public void ShipInteriorLoadKeepsTheStoredHangar()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            NewCampaign(game);
            // Slot 1 of the hangar is replaced in memory only; it reaches the file only through
            // the save below.
            GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>().shipHangar.shipsControlled[1] =
                new ShipHangar.ShipData { name = "Crab One", type = ShipHangar.ShipType.RoboCrab, duty = ShipHangar.ShipDuty.Patrol };
            game.Run("click SaveGameButton", "wait 1");
            // The load must read slot 1 back from Save.bum rather than build a default hangar.
            Reload(game);
            ShipHangar.ShipData ship = GameObject.Find("GAME_MAIN").GetComponent<GAME_MAIN>().shipHangar.shipsControlled[1];
            Assert.Equal(("Crab One", ShipHangar.ShipType.RoboCrab, ShipHangar.ShipDuty.Patrol), (ship.name, ship.type, ship.duty));
            // Saving again after the load shows that the loaded slot is what gets written, with
            // its name under ShipName1.
            game.Run("click SaveGameButton", "wait 1");
            Assert.Contains("ShipName1 Crab One", SaveText(game));
        }
    }
}
