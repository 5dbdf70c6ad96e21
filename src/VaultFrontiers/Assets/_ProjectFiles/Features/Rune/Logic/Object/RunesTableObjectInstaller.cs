/*
 * Object installer whose Install builds a RunesTableObjectManager from this installer's Container
 * and serialized data, without storing the instance.
 */
using ElleLia.VF.Rune.Data;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;
using Zenject;

namespace ElleLia.VF.Rune.Logic
{
    public class RunesTableObjectInstaller : ObjectContainerInstaller
    {
        [SerializeField] private RunesTableObjectData _data;

        public override void Install()
        {
            new RunesTableObjectManager(Container, _data);
        }
    }
}
