/*
 * Holds rune progress for the scene: the unlocked rune schemes, plus one AettController per aett
 * in the aetts database, in database order. The aetts form a chain. The first starts unlocked, and
 * completing an aett activates its social and individual effects and unlocks the aett its scheme
 * names. Losing completeness deactivates those effects and locks that next aett. Save and Load are
 * registered with the scene save manager in InitializeElement and unregistered in DisposeElement.
 * Load replays unlocks and attachments through the normal methods, so the same events and effects
 * fire as in play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Rune.Data;
using ElleLia.Core.Save.Data;
using ElleLia.Core.Save.Logic;
using ElleLia.Helpers;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Save.Logic;
using UnityEngine;

namespace ElleLia.VF.Rune.Logic
{
    public class RunesSceneManager : LogicManager<ISceneContainer>, IRunesSceneManager
    {
        private readonly RunesAettsDatabaseSO _aettsDatabase;
        public RunesAettsDatabaseSO AettsDatabase =>
            _aettsDatabase;
        
        private readonly RuneEffectsDatabaseSO _runeEffectsDatabase;
        public RuneEffectsDatabaseSO EffectsDatabase =>
            _runeEffectsDatabase;

        private readonly SaveContainerElementRefSO _saveReference;

        private readonly List<RuneSchemeSO> _unlockedRunes = new(24);
        private readonly AettController[] _aettsControllers;
        public AettController[] Aetts =>
            _aettsControllers;
        
        public event Action<RuneSchemeSO> OnRuneUnlocked;
        public event Action<RuneSchemeSO> OnRuneLocked;
        public event FloatDelegate OnGetRunesValueModifier;

        ISaveSceneManager _saveSceneManager;
        
        public RunesSceneManager(ISceneContainer p_container, SaveContainerElementRefSO p_saveReference) : base(p_container)
        {
            _saveReference = p_saveReference;
            
            _aettsDatabase = Container.Project.Databases.GetElement<RunesAettsDatabaseSO>(true);
            _runeEffectsDatabase =
                Container.Project.Databases.GetElement<RuneEffectsDatabaseSO>(true);

            // One controller per database element, at the same index.
            _aettsControllers = new AettController[_aettsDatabase.Elements.Length];

            for (int x = 0; x < _aettsControllers.Length; x++)
            {
                _aettsControllers[x] = new AettController(_aettsDatabase.Elements[x]);
            
                // These handlers drive the effects and the unlock chain. DisposeElement removes
                // the same handlers.
                _aettsControllers[x].OnAettReplenish += AettReplenishHandler;
                _aettsControllers[x].OnAettDeplete += AettDepleteHandler;
            }
            
            // Only the first aett in database order starts unlocked, and the others unlock as the
            // aett naming them completes. An empty database gives no controllers.
            if (_aettsControllers.Length > 0)
            {
                _aettsControllers[0].Unlock();
            }
        }

        public void InitializeElement()
        {
            _saveSceneManager = Container.GetElement<ISaveSceneManager>(true);
            
            // The save scene manager calls Save and Load with the register for _saveReference.
            _saveSceneManager.SubscribeRegister(_saveReference, Save, Load);
        }

        public void DisposeElement()
        {
            _saveSceneManager.UnsubscribeRegister(_saveReference, Save, Load);
            
            foreach (AettController controller in _aettsControllers)
            {
                controller.OnAettReplenish -= AettReplenishHandler;
                controller.OnAettDeplete -= AettDepleteHandler;
            }

            OnRuneUnlocked = null;
            OnRuneLocked = null;
            OnGetRunesValueModifier = null;
        }

        /// <summary>
        /// Unlock the rune and invoke <see cref="OnRuneUnlocked"/>.
        /// </summary>
        /// <param name="p_runeScheme">Unlocks rune.</param>
        /// <returns><c>true</c>, if unlocked; otherwise <c>false</c>.</returns>
        public bool UnlockRune(RuneSchemeSO p_runeScheme)
        {
            if (p_runeScheme == null)
            {
                return false;
            }

            // Duplicates are rejected, so OnRuneUnlocked fires once per rune until it is locked
            // again.
            if (_unlockedRunes.Contains(p_runeScheme))
            {
                return false;
            }
            
            _unlockedRunes.Add(p_runeScheme);
            
            OnRuneUnlocked?.Invoke(p_runeScheme);
            return true;
        }

        /// <summary>
        /// Lock the rune and invoke <see cref="OnRuneLocked"/>.
        /// </summary>
        /// <param name="p_runeScheme">Locks rune.</param>
        /// <returns><c>true</c>, if locked; otherwise <c>false</c>.</returns>
        public bool LockRune(RuneSchemeSO p_runeScheme)
        {
            if (p_runeScheme == null)
            {
                return false;
            }

            // List.Remove returns false when the rune was not unlocked, so locking a rune that is
            // not unlocked raises no event.
            if (!_unlockedRunes.Remove(p_runeScheme))
            {
                return false;
            }

            OnRuneLocked?.Invoke(p_runeScheme);
            return true;
        }

        public bool IsRuneUnlocked(RuneSchemeSO p_runeScheme)
        {
            if (p_runeScheme == null)
            {
                return false;
            }

            return _unlockedRunes.Contains(p_runeScheme);
        }

        void AettReplenishHandler(AettController p_aettController)
        {
            IObjectContainer player = Container.Project.Player;
            
            // Both effects are optional, and the null-conditional skips whichever is not set. They
            // act on the project's player container.
            p_aettController.Scheme.SocialEffect?.Activate(player);
            p_aettController.Scheme.IndividualEffect?.Activate(player);

            RunesAettSchemeSO unlockScheme = p_aettController.Scheme.UnlockAett;
            // A null UnlockAett, or one that no controller holds, gives null here.
            AettController unlockController = GetAettController(unlockScheme);
            
            unlockController?.Unlock();
            
            // When there is no next aett to unlock, the completed aett raises OnFullyUnlocked
            // through FullyUnlock instead.
            if (unlockController == null)
            {
                p_aettController.FullyUnlock();
            }
        }
        
        void AettDepleteHandler(AettController p_aettController)
        {
            IObjectContainer player = Container.Project.Player;
            
            p_aettController.Scheme.SocialEffect?.Deactivate(player);
            p_aettController.Scheme.IndividualEffect?.Deactivate(player);
            
            RunesAettSchemeSO unlockScheme = p_aettController.Scheme.UnlockAett;
            
            // Locking does not detach the next aett's runes or reset its completeness. AddRune and
            // RemoveRune on it return false until it is unlocked again.
            GetAettController(unlockScheme)?.Lock();
        }

        public AettController GetAettController(RunesAettSchemeSO p_scheme)
        {
            // Matches by scheme reference, and the first matching controller wins. Returns null
            // when none match.
            foreach (AettController controller in _aettsControllers)
            {
                if (controller.Scheme == p_scheme)
                {
                    return controller;
                }
            }

            return null;
        }

        public AettController GetAettController(RuneSchemeSO p_runeScheme)
        {
            // Returns the first aett, in database order, whose scheme lists this rune's ID.
            UintID schemeId = p_runeScheme.ElementID;
            
            foreach (AettController controller in _aettsControllers)
            {
                if (controller.HasRune(schemeId))
                {
                    return controller;
                }
            }

            return null;
        }

        public float GetRunesValueModifier()
        {
            // With no subscribers the added part is 0 and the result is 1. Otherwise the value
            // InvokeAllMembers returns is added to that base, so 0.25 gives 1.25.
            float additionalModifier = OnGetRunesValueModifier?.InvokeAllMembers() ?? 0;

            return 1 + additionalModifier;
        }

        public void FillAett(uint p_aettIndex)
        {
            // Selects by the scheme's Index, not by array position, and an unmatched index does
            // nothing. AddAllRunes sets every bit and raises OnAettReplenish even on a locked or
            // already complete aett, without OnRuneAdded events.
            AettController controller = _aettsControllers.FirstOrDefault(controller => controller.Scheme.Index == p_aettIndex);

            if (controller != null)
            {
                controller.AddAllRunes();
            }
        }

        void Save(ISaveRegisterController p_register)
        {
            // Slot 0 holds the unlocked rune IDs. Slot 1 maps each aett scheme's ElementID to the
            // IDs of its attached runes. Load reads the same slots with the same types.
            UintID[] unlockedRunesIDs = _unlockedRunes.Select(x => x.ElementID).ToArray();
            
            var attachedRunes = _aettsControllers.ToDictionary(x => x.Scheme.ElementID, x => x.GetAddedRunesIDs().ToArray());

            p_register.SetValue(0, unlockedRunesIDs);
            p_register.SetValue(1, attachedRunes);
        }
        
        void Load(ILoadRegisterController p_register)
        {
            UintID[] unlockedRunesIDs = p_register.GetValue<UintID[]>(0);
            var attachedRunes = p_register.GetValue<Dictionary<UintID, UintID[]>>(1);
            var database = Container.Project.Databases.GetElement<ItemsDatabaseSO>(true);
            
            foreach (UintID runeId in unlockedRunesIDs)
            {
                // An unknown ID, or the ID of an item that is not a rune, is logged and skipped,
                // and the load goes on.
                if (database.GetElementByID(runeId, false) is not RuneSchemeSO rune)
                {
                    Debug.LogError($"Failed to find rune scheme with ID \"{runeId.ToHex()}\"");
                    continue;
                }
                
                UnlockRune(rune);
            }
            
            foreach (var element in attachedRunes)
            {
                // An aett key with no matching controller is logged, and its runes are skipped.
                AettController controller = _aettsControllers.FirstOrDefault(x => x.Scheme.ElementID == element.Key);

                if (controller == null)
                {
                    Debug.LogError($"Failed to find aett controllers with scheme of ID \"{element.Key}\"!");
                    continue;
                }
                
                foreach (UintID runeID in element.Value)
                {
                    // AddRune returns false on a locked aett or an already attached rune, so only
                    // newly attached runes get their table effect. Completing an aett here runs
                    // AettReplenishHandler, which unlocks the next aett, so later entries for that
                    // aett can attach.
                    if (controller.AddRune(runeID))
                    {
                        RuneEffectsGroupSO runeEffectGroup = _runeEffectsDatabase.GetElementByRuneId(runeID);
                        
                        if (runeEffectGroup != null)
                        {
                            // A group without a TableEffect is skipped; otherwise the effect is
                            // activated for the player.
                            runeEffectGroup.TableEffect?.Activate(Container.Project.Player);
                        }
                    }
                }
            }
        }
    }
}
