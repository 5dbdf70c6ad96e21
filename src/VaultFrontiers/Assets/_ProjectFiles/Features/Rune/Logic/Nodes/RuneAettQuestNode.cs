/*
 * Quest node that tracks the aett scheme chosen in the inspector. On initialize it fetches the
 * matching AettController from the scene's runes manager. While the node is enabled, it publishes
 * update and process each time that aett becomes complete.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Quests.Data;
using ElleLia.Core.Quests.Logic;
using ElleLia.VF.Rune.Data;
using UnityEngine;

namespace ElleLia.VF.Rune.Logic
{
    [NodeGroup("Runes")]
    public class RuneAettQuestNode : QuestNode
    {
        [SerializeField]
        private RunesAettSchemeSO _aettScheme;

        IRunesSceneManager _runesManager;
        
        AettController _aettController;

        protected override void OnInitialize(IObjectContainer p_playerContainer)
        {
            _runesManager = p_playerContainer.Scene.GetElement<IRunesSceneManager>(true);

            _aettController = _runesManager.GetAettController(_aettScheme);
        }

        protected override void OnEnabled(IObjectContainer p_playerContainer)
        {
            _aettController.OnAettReplenish += AettReplenishHandler;

            if (_aettController.IsCompleted)
            {
                // Replenish fires only on the change to complete, so an aett completed before
                // enabling reports here at once.
                AettReplenishHandler(_aettController);
            }
        }

        protected override void OnDisabled(IObjectContainer p_playerContainer)
        {
            // Unsubscribing keeps a disabled node from reacting to later replenish events.
            _aettController.OnAettReplenish -= AettReplenishHandler;
        }
        
        void AettReplenishHandler(AettController _)
        {
            PublishOnUpdate();
            
            PublishOnProcess();
        }

        protected override object[] GetLocalizedArgs()
        {
            return new object[]
            {
                _aettScheme.Name
            };
        }

        protected override string SaveRegisterGuid()
        {
            return null;
        }
    }
}
