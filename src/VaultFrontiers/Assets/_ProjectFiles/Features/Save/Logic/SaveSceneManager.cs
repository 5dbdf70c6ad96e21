/*
 * Keeps a list of save subscriptions, each a reference plus save and load callbacks, and moves
 * them to and from one JSON file at the path given at construction. Save gives every subscriber a
 * fresh register and writes them all as a list of guid–register pairs. Load reads that list back
 * and hands each register to every subscriber whose reference has the same guid. Subscribers must
 * be in place before Load runs, since a register with no matching subscriber is skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Save.Data;
using ElleLia.Core.Save.Logic;
using ElleLia.VF.Save.Data;

// Save package
namespace ElleLia.VF.Save.Logic
{
    /// <summary>
    /// Writes the subscribed registers to the save file and reads them back.
    /// </summary>
    public interface ISaveSceneManager : ILogicManager<ISceneContainer>
    {
        void SubscribeRegister(SaveContainerElementRefSO p_reference, Action<ISaveRegisterController> p_save, Action<ILoadRegisterController> p_load);
        void UnsubscribeRegister(SaveContainerElementRefSO p_reference, Action<ISaveRegisterController> p_save, Action<ILoadRegisterController> p_load);
        void Save();
        void Load();
    }

    public class SaveSceneManager : LogicManager<ISceneContainer>, ISaveSceneManager
    {
        /// <summary>
        /// A list rather than a map: one guid can be subscribed more than once, Save then writes
        /// one entry per subscription, and on Load each such subscriber receives every entry with
        /// that guid in file order.
        /// </summary>
        private readonly List<(SaveContainerElementRefSO Reference, Action<ISaveRegisterController> Save, Action<ILoadRegisterController> Load)> _registers = new();
        private readonly string _filePath;

        public SaveSceneManager(ISceneContainer p_container, string p_filePath) : base(p_container)
        {
            _filePath = p_filePath;
        }

        public void SubscribeRegister(SaveContainerElementRefSO p_reference, Action<ISaveRegisterController> p_save, Action<ILoadRegisterController> p_load) =>
            _registers.Add((p_reference, p_save, p_load));

        public void UnsubscribeRegister(SaveContainerElementRefSO p_reference, Action<ISaveRegisterController> p_save, Action<ILoadRegisterController> p_load) =>
            _registers.Remove((p_reference, p_save, p_load));

        /// <summary>
        /// Every subscribed register, in the order subscribed, under its reference's guid.
        /// </summary>
        public void Save()
        {
            var file = new List<KeyValuePair<string, SaveRegister>>();
            foreach (var register in _registers)
            {
                var saveRegister = new SaveRegister();
                register.Save(saveRegister);
                file.Add(new(register.Reference.Guid, saveRegister));
            }

            // File.WriteAllText replaces any existing file at the path.
            File.WriteAllText(_filePath, JsonSerializer.Serialize(file, SaveRegister.Options));
        }

        /// <summary>
        /// Each register of the file, in the order saved, into the load callback subscribed under its guid.
        /// </summary>
        public void Load()
        {
            // A list of pairs keeps entry order and repeated guids through the round trip; a
            // missing file makes File.ReadAllText throw.
            var file = JsonSerializer.Deserialize<List<KeyValuePair<string, SaveRegister>>>(File.ReadAllText(_filePath), SaveRegister.Options);
            foreach (var (guid, saveRegister) in file)
            {
                // ToArray snapshots the matches so a load callback that subscribes or unsubscribes
                // cannot break the enumeration.
                foreach (var register in _registers.Where(x => x.Reference.Guid == guid).ToArray()) register.Load(saveRegister);
            }
        }
    }
}
