/*
 * Binds IRunesSceneManager to a single RunesSceneManager and passes the save reference as a
 * constructor argument. NonLazy creates the manager when the container is built, not on first
 * request.
 */
using ElleLia.Core.Save.Data;
using ElleLia.VF.Rune.Data;
using ElleLia.Core.Save.Logic;
using ElleLia.VF.Save.Logic;
using UnityEngine;
using Zenject;

namespace ElleLia.VF.Rune.Logic
{
    [CreateAssetMenu(menuName = "Installers/Rune/Runes Scene Installer", fileName = "Runes_Scene_Installer")]
    public class RunesSceneInstaller : ScriptableObjectInstaller
    {
        [SerializeField]
        private SaveContainerElementRefSO _saveReference;
        
        public override void InstallBindings()
        {
            Container.Bind<IRunesSceneManager>().To<RunesSceneManager>().AsSingle().WithArguments(_saveReference).NonLazy();
        }
    }
}
