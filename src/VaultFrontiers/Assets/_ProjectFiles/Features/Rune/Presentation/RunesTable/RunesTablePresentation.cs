/*
 * Drives the rune table panel's aett display. Aetts is built from the panel's element references:
 * it finds RunesTableUIAett components under one element, aett labels under another and a RuneInfo
 * box in a third. Initialize hooks each aett's rune clicks and stores the rune-count function, so
 * it must precede Activate, whose aett refresh reads that function. Activate wires in the scene's
 * rune manager, sets each aett's lock and selection markers from its controller state, and
 * subscribes to aett selection events and to controller lock and full-unlock events; Deactivate
 * undoes those subscriptions. Selecting a rune opens the RuneInfo box with a sound, and
 * deselecting closes it.
 */
using System;
using System.Collections.Generic;
using ElleLia.Core.Audio.Logic;
using ElleLia.Core.UI.Data;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Rune.Data;
using ElleLia.VF.Rune.Logic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace ElleLia.VF.Rune.Presentation
{
    internal class RunesTablePresentation
    {
        /// <summary>
        /// Info box for the currently selected rune, filled from the rune scheme and from the
        /// effect group that the effects database holds for that rune.
        /// </summary>
        internal class RuneInfo
        {
            private readonly RuneEffectsDatabaseSO _database;

            private TextMeshProUGUI _runeName;
            private TextMeshProUGUI _runeDesc;
            private Image _runeIcon;
            private GameObject _runeInfoElement;

            internal RuneInfo(RuneEffectsDatabaseSO p_database, UiElement p_runeInfoElement)
            {
                _database = p_database;
                _runeName = p_runeInfoElement.GetReference<TextMeshProUGUI>("Rune_Name");
                _runeDesc = p_runeInfoElement.GetReference<TextMeshProUGUI>("Rune_Desc");
                _runeIcon = p_runeInfoElement.GetReference<Image>("Rune_Symbol");
                _runeInfoElement = p_runeInfoElement.Transform.gameObject;
            }

            internal void Open()
            {
                _runeInfoElement.SetActive(true);
            }

            internal void Close()
            {
                _runeInfoElement.SetActive(false);
            }

            internal void Update(RunesTableUIRune p_rune)
            {
                RuneSchemeSO runeScheme = p_rune.Scheme;
                _runeName.text = runeScheme.Data.Name;
                _runeIcon.sprite = runeScheme.Data.Icon;

                // The description falls back to an empty string when the table effect has none,
                // and to "-" when the database has no effect group for the rune's ID.
                RuneEffectsGroupSO effectScheme = _database.GetElementByRuneId(runeScheme.ElementID);
                if (effectScheme != null)
                    _runeDesc.text = effectScheme.TableEffect.Description ?? "";
                else _runeDesc.text = "-";
            }
        }

        internal class Aetts
        {
            private readonly PanelReferences _uiElementReferences;
            private readonly RuneInfo _runeInfo;
            private readonly RunesTableUIAett[] _aetts;
            private readonly Func<RuneSchemeSO, int> _countRuneFunc;
            private readonly ISceneAudioManager _audioManager;

            private IRunesSceneManager _runesManager;
            /// <summary>
            /// The aett currently being filled, meaning unlocked but not completed. When several
            /// qualify in Activate, the last one in child order wins.
            /// </summary>
            private RunesTableUIAett _activeAett;
            private Action _confirmButtonHandlerAction;
            private List<RunesTableUiAettLabel> _labels;
            private Button _confirmButton;
            private RunesTableUIPanelSFXCollection _sfxCollection;

            private Camera _currentCamera;

            public RunesTableUIAett ActiveAett => _activeAett;

            public Aetts(PanelReferences p_uiElementReferences, Func<RuneSchemeSO, int> p_countRuneFunc,
                RuneEffectsDatabaseSO p_database, Camera p_currentCamera, RunesTableUIPanelSFXCollection p_sfxCollection,
                ISceneAudioManager p_audioManager)
            {
                _uiElementReferences = p_uiElementReferences;
                _countRuneFunc = p_countRuneFunc;
                _currentCamera = p_currentCamera;
                _audioManager = p_audioManager;
                _sfxCollection = p_sfxCollection;

                _runeInfo = new RuneInfo(p_database, _uiElementReferences.PanelElements[4]);
                _aetts = _uiElementReferences.PanelElements[1].Transform
                    .GetComponentsInChildren<RunesTableUIAett>();

                _labels = new List<RunesTableUiAettLabel>();
                _labels.AddRange(_uiElementReferences.PanelElements[3].GetAllReferencesOfType<RunesTableUiAettLabel>());
            }

            public void Initialize()
            {
                foreach (var aett in _aetts) aett.Initialize(_countRuneFunc);
            }

            public void Dispose()
            {
                foreach (var aett in _aetts) aett.Dispose();
            }

            public void Activate(IRunesSceneManager p_runesManager, Func<RuneSchemeSO, bool> p_hasRuneFunc,
                CanvasGroup p_group, Action p_confirmHandler, Button p_confirmButton)
            {
                _runesManager = p_runesManager;
                _confirmButtonHandlerAction = p_confirmHandler;

                _confirmButton = p_confirmButton;

                _runeInfo.Close();

                foreach (var label in _labels)
                {
                    label.Activate(_runesManager);
                    // Labels only react to later replenish or deplete events, so the current state
                    // is applied here directly: completed aetts show their bonuses and the others
                    // have them hidden.
                    if (label.CurrentAettController.IsCompleted) label.AettReplenishHandler(label.CurrentAettController);
                    else label.AettDepleteHandler(null);
                }

                foreach (var aett in _aetts)
                {
                    // Activate assigns the aett's controller, so the lock and completion checks
                    // below must come after it.
                    aett.Activate(p_runesManager, _confirmButton, p_group);
                    aett.OnAettRuneSelected += RuneSelectedHandler;
                    aett.OnAettRuneDeselected += RuneDeselectedHandler;

                    // There are three visual states: a locked aett shows only the lock, a
                    // completed one shows only the selection marker, and an unlocked incomplete
                    // one shows neither and becomes the active aett.
                    if (aett.AettController.IsLocked)
                    {
                        //locked
                        aett.Selection.SetActive(false);
                        aett.Lock.SetActive(true);
                    }
                    else
                    {
                        if (aett.AettController.IsCompleted)
                        {
                            aett.Selection.SetActive(true);
                            aett.Lock.SetActive(false);
                        }
                        else
                        {
                            _activeAett = aett;
                            aett.Selection.SetActive(false);
                            aett.Lock.SetActive(false);
                        }
                    }
                }

                // These subscriptions go to the manager's controllers rather than to the UI aetts,
                // so lock changes made while the panel is open update it.
                foreach (var aett in _runesManager.Aetts)
                {
                    aett.OnLockChanged += AettLockChangedHandler;
                    aett.OnFullyUnlocked += FinishLastAett;
                }
            }

            public void Deactivate()
            {
                foreach (var label in _labels) label.Deactivate();

                foreach (var aett in _aetts)
                {
                    aett.Deactivate();
                    aett.OnAettRuneSelected -= RuneSelectedHandler;
                    aett.OnAettRuneDeselected -= RuneDeselectedHandler;
                }

                // Skips the manager loop when Deactivate runs before any Activate has set a
                // manager.
                if (_runesManager != null)
                    foreach (var aett in _runesManager.Aetts)
                    {
                        aett.OnLockChanged -= AettLockChangedHandler;
                        aett.OnFullyUnlocked -= FinishLastAett;
                    }
            }

            private void AettLockChangedHandler(AettController p_aettController)
            {
                foreach (var aett in _aetts)
                {
                    // Only an unlock of an aett shown in this panel has an effect; a lock event or
                    // an unknown controller leaves everything as it is.
                    if (!p_aettController.IsLocked && aett.AettController == p_aettController)
                    {
                        // The previous active aett gets its selection marker, and
                        // UpdateElements(true) drops its selected rune. That also fires a silent
                        // deselect, which closes the info box.
                        if (_activeAett != null)
                        {
                            _activeAett.UpdateElements(true);
                            _activeAett.Selection.SetActive(true);
                        }

                        // The newly unlocked aett becomes active with both markers hidden and its
                        // runes refreshed against its controller.
                        _activeAett = aett;
                        _activeAett.Selection.SetActive(false);
                        _activeAett.Lock.SetActive(false);
                        _activeAett.UpdateElements();
                        break;
                    }
                }
            }

            /// <summary>
            /// Runs when the manager reports an aett fully unlocked. The parameter is unused, and
            /// the current active aett gets the same markers as a completed aett in Activate.
            /// </summary>
            private void FinishLastAett(AettController p_aettController)
            {
                _activeAett.Selection.SetActive(true);
                _activeAett.Lock.SetActive(false);
            }

            private void RuneSelectedHandler(RunesTableUIAett p_aett, RunesTableUIRune p_rune)
            {
                _audioManager.Post(_sfxCollection.SelectButtonSFX, _currentCamera.gameObject);

                _runeInfo.Update(p_rune);
                _runeInfo.Open();
            }

            /// <summary>
            /// p_playSFX is false for deselects caused by refreshing an aett, so only a second
            /// click on the same rune plays the deselect sound.
            /// </summary>
            private void RuneDeselectedHandler(RunesTableUIAett p_aett, bool p_playSFX)
            {
                if (p_playSFX)
                    _audioManager.Post(_sfxCollection.DeselectButtonSFX, _currentCamera.gameObject);

                _runeInfo.Close();
            }
        }
    }
}
