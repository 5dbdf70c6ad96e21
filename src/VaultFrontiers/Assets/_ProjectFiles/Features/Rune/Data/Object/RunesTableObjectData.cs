using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Interaction.Logic;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;

// Rune package
namespace ElleLia.VF.Rune.Data
{
    /// <summary>
    /// Provides data for the rune table prefab that holds all RunesTableObjectManager.
    /// </summary>

    [System.Serializable]
    public class RunesTableObjectData
    {
        // data structures: --------------------------------------------------------------------------------------------
        [System.Serializable]
        public class RuneReference
        {            
            /// <summary>
            /// Reference to the rune scheme.
            /// </summary>
            public RuneSchemeSO Rune;

            /// <summary>
            /// Game object visibility indicating when the player has the rune.
            /// </summary>
            public GameObject RuneObject;
        }

        // local serialized fields: ------------------------------------------------------------------------------------
        [SerializeField]
        private LocalizedString _localizedName = null;

        [SerializeField]
        private List<RuneReference> _runesReferences = null;

        // public accessors: -------------------------------------------------------------------------------------------
        /// <summary>
        /// Public accessor to the name of the rune.
        /// </summary>
        public string Name => _localizedName.GetLocalizedString();

        /// <summary>
        /// All visibilities that. Always should be located in same order as in runes database.
        /// </summary>
        public List<RuneReference> RunesReferences => _runesReferences;

        // public interface: -------------------------------------------------------------------------------------------
        /// <summary>
        /// Returns a game object for a specific rune id.
        /// </summary>
        public GameObject GetRuneObject(UintID p_runeID)
        {
            // iterate all references:
            foreach (RuneReference reference in _runesReferences)
            {
                // return matching object:
                if (reference.Rune.ElementID == p_runeID)
                {
                    return reference.RuneObject;
                }
            }

            // error:
            Debug.LogError($"Missing game object assigned to rune {p_runeID.ToHex()}!");
            return null;
        }
    }
}
