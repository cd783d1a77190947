// Stand-in for Plugin.BLE: the one GATT service of a simulated BLL node (a write and a notify characteristic).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE
{
    internal sealed class SimulatedService : IService
    {
        private readonly IReadOnlyList<ICharacteristic> characteristics;

        public SimulatedService(Guid id, params ICharacteristic[] characteristics)
        {
            Id = id;
            this.characteristics = characteristics;
        }

        public Guid Id { get; }

        public Task<IReadOnlyList<ICharacteristic>> GetCharacteristicsAsync()
        {
            return Task.FromResult(characteristics);
        }
    }
}
