using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Rune.Data;

// Rune package
namespace ElleLia.VF.Rune.Logic
{
    /// <summary>
    /// Provides an ability to interact with the runes table and check forr acquired runes.
    /// </summary>
    public interface IRunesTableObjectManager : ILogicManager<IObjectContainer>, IInteractableObjectManager
    {
        /// <summary>
        /// General rune effect database. Always the same for all RunesTableObjectManager.
        /// </summary>
        RuneEffectsDatabaseSO EffectsDatabase { get; }

        /// <summary>
        /// All runes loaded from database and introduced to the scene. Always the same for all filled runes table.
        /// </summary>
        AettController[] Aetts { get; }

        /// <summary>
        /// Run when player stops an object interaction.
        /// </summary>
        void FinishInteraction();

        /// <summary>
        /// Unlock a single rune by searching it within all available aetts.
        /// </summary>
        bool AddRune(RuneSchemeSO p_runeScheme);

        /// <summary>
        /// Lock a single rune by searching it within all available aetts.
        /// </summary>
        bool RemoveRune(RuneSchemeSO p_runeScheme);

        /// <summary>
        /// Check rune unlock state by searching it within all available aetts.
        /// </summary>
        bool HasRune(RuneSchemeSO p_runeScheme);
    }
}
