using ElleLia.Core.UI.Logic;
using UnityEngine;

// UI package
namespace ElleLia.VF.UI.Presentation
{
    /// <summary>
    /// The gameplay HUD: shown from the start, hidden while a panel that takes the screen is open.
    /// </summary>
    public class HUDPanelController : PanelController
    {
        public HUDPanelController(ref PanelControllerBaseData p_baseData) : base(ref p_baseData)
        {
        }

        public override void OnStart() => ShowHidePanel(true, false);

        public override void OnDispose() => ShowHidePanel(false, false);
    }

    [CreateAssetMenu(menuName = "UI/Gameplay/HUD Panel Controller Scheme", fileName = "HUD_Controller_Scheme")]
    public class HUDPanelControllerSchemeSO : PanelControllerSchemeSO
    {
        public override PanelController CreatePanelController(ref PanelControllerBaseData p_baseData) => new HUDPanelController(ref p_baseData);
    }
}
