using System;
using UnityEngine;
using UnityEngine.UI;
using Steamworks;

/// <summary>
/// Unlocks platform achievements and bumps a kill stat. Every public method returns without effect
/// while SteamManager is not initialized, so callers need no check of their own.
/// </summary>
public class SteamScript : MonoBehaviour {
	/// <summary>
	/// Kept in a field so the callback object stays referenced after registration returns.
	/// </summary>
	protected static Callback<GameOverlayActivated_t> m_GameOverlayActivated;

    void Start() {
        RunSteamInitialization();
    }

	private void RunSteamInitialization() {
		// Without a running platform client the overlay callback is never registered.
		if (!SteamManager.Initialized) {
			return;
		}

		m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
	}
	
	private static void OnGameOverlayActivated(GameOverlayActivated_t pCallback) {
	}

	private class Achievement_t {
		public Achievement m_eAchievementID;
		public string m_strName;
		public string m_strDescription;
		public bool m_bAchieved;

		/// <summary>
		/// Creates an Achievement. You must also mirror the data provided here in https://partner.steamgames.com/apps/achievements/yourappid
		/// </summary>
		/// <param name="achievementID">The "API Name Progress Stat" used to uniquely identify the achievement.</param>
		/// <param name="name">The "Display Name" that will be shown to players in game and on the Steam Community.</param>
		/// <param name="desc">The "Description" that will be shown to players in game and on the Steam Community.</param>
		public Achievement_t(Achievement achievementID, string name, string desc) {
			m_eAchievementID = achievementID;
			m_strName = name;
			m_strDescription = desc;
			m_bAchieved = false;
		}
	}

	/// <summary>
	/// Each member name is sent through ToString() as the achievement API name, so renaming a
	/// member changes which achievement is set. Names must match the ones registered on the
	/// platform exactly.
	/// </summary>
	private enum Achievement : int {
		SM2_WIN_ONE_LEVEL,
		SM2_LOSE_ONE_LEVEL,
		SM2_FIRE_SUPERIORITY,
		SM2_CLEAR_ONE_PLANET,
		SM2_CLEAR_ONE_SHIP,
		SM2_TAKE_NO_DAMAGE,
		SM2_ONE_MILLION_CREDITS,
		SM2_MANDRAKE_MOON,
		SM2_SCRED_MINOR,
		SM2_MEM_IK_VOX,
		SM2_KADO_HEL,
		SM2_SPACE_STATION,
		SM2_
	};

	public void UnlockWinOneLevel() {
		if (!SteamManager.Initialized) { return; }
		SteamUserStats.SetAchievement(Achievement.SM2_WIN_ONE_LEVEL.ToString());
	}
	public void UnlockLoseOneLevel() {
		if (!SteamManager.Initialized) { return; }
		SteamUserStats.SetAchievement(Achievement.SM2_LOSE_ONE_LEVEL.ToString());
	}
	public void UnlockFireSuperiority() {
		if (!SteamManager.Initialized) { return; }
		SteamUserStats.SetAchievement(Achievement.SM2_FIRE_SUPERIORITY.ToString());
	}
	public void UnlockClearOnePlanet() {
		if (!SteamManager.Initialized) { return; }
		SteamUserStats.SetAchievement(Achievement.SM2_CLEAR_ONE_PLANET.ToString());
	}
	public void UnlockClearOneShip() {
		if (!SteamManager.Initialized) { return; }
		SteamUserStats.SetAchievement(Achievement.SM2_CLEAR_ONE_SHIP.ToString());
	}
	public void UnlockTakeNoDamage() {
		if (!SteamManager.Initialized) { return; }
		SteamUserStats.SetAchievement(Achievement.SM2_TAKE_NO_DAMAGE.ToString());
	}
	public void UnlockOneMillionCredits() {
		if (!SteamManager.Initialized) { return; }
		SteamUserStats.SetAchievement(Achievement.SM2_ONE_MILLION_CREDITS.ToString());
	}
	public void UnlockMandrakeMoon() {
		if (!SteamManager.Initialized) { return; }
		SteamUserStats.SetAchievement(Achievement.SM2_MANDRAKE_MOON.ToString());
	}
	public void UnlockScredMinor() {
		if (!SteamManager.Initialized) { return; }
		SteamUserStats.SetAchievement(Achievement.SM2_SCRED_MINOR.ToString());
	}
	public void UnlockMemikVox() {
		if (!SteamManager.Initialized) { return; }
		SteamUserStats.SetAchievement(Achievement.SM2_MEM_IK_VOX.ToString());
	}
	public void UnlockKadoHel() {
		if (!SteamManager.Initialized) { return; }
		SteamUserStats.SetAchievement(Achievement.SM2_KADO_HEL.ToString());
	}
	public void UnlockSpaceStation() {
		if (!SteamManager.Initialized) { return; }
		SteamUserStats.SetAchievement(Achievement.SM2_SPACE_STATION.ToString());
	}



	// ======= Let's count those marines... (as it says on the Achievement in Steam)

	public void IncrementMarinesKilled() {
		if (!SteamManager.Initialized) { return; }
		int currentKills = 0;
		// The stat name must match an integer stat, because the int overloads of GetStat and
		// SetStat are used.
		SteamUserStats.GetStat("SM2_Marines_Killed", out currentKills);
		currentKills += 1;
		SteamUserStats.SetStat("SM2_Marines_Killed", currentKills);
	}
}
