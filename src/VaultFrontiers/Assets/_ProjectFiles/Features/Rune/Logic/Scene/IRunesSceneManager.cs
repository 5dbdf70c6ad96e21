using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Helpers;
using ElleLia.VF.Rune.Data;
using System;

// Rune package
namespace ElleLia.VF.Rune.Logic
{
    /// <summary>
    /// Main script of the rune feature - is able to manage all rune table interactions and all enchantments.
    /// </summary>
    public interface IRunesSceneManager : ILogicManager<ISceneContainer>
    {
        /// <summary>
        /// General aetts database. Always the same for all RunesTableObjectManager.
        /// </summary>
        RunesAettsDatabaseSO AettsDatabase { get; }

        /// <summary>
        /// General rune effect database. Always the same for all RunesTableObjectManager.
        /// </summary>
        RuneEffectsDatabaseSO EffectsDatabase { get; }

        /// <summary>
        /// All runes loaded from database and introduced to the scene. Always the same for all filled runes table.
        /// </summary>
        AettController[] Aetts { get; }

        /// <summary>
        /// Invoked when any new single rune is being unlocked.
        /// </summary>
        event Action<RuneSchemeSO> OnRuneUnlocked;

        /// <summary>
        /// Invoked when any single rune is being locked.
        /// </summary>
        event Action<RuneSchemeSO> OnRuneLocked;

        // enchanting requirements: ------------------------------------------------------------------------------------
        /// <summary>
        /// Invoked when single rune value modifier got requested.
        /// </summary>
        event FloatDelegate OnGetRunesValueModifier;

        /// <summary>
        /// Unlock a single rune by searching it within all available aetts.
        /// </summary>
        bool UnlockRune(RuneSchemeSO p_runeScheme);

        /// <summary>
        /// Lock a single rune by searching it within all available aetts.
        /// </summary>
        bool LockRune(RuneSchemeSO p_runeScheme);

        /// <summary>
        /// Check rune unlock state by searching it within all available aetts.
        /// </summary>
        bool IsRuneUnlocked(RuneSchemeSO p_runeScheme);

        /// <summary>
        /// Get a single aett controller by its scheme.
        /// </summary>
        AettController GetAettController(RunesAettSchemeSO p_aettScheme);

        /// <summary>
        /// Get an aett controller by a single rune.
        /// </summary>
        AettController GetAettController(RuneSchemeSO p_runeScheme);

        /// <summary>
        /// Check how strong runes are.
        /// </summary>
        float GetRunesValueModifier();

        /// <summary>
        /// Fill all aetts lesser or equal to a given index.
        /// </summary>
        void FillAett(uint p_aettIndex);
    }
}
