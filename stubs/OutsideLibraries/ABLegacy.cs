// Stand-in for AutomatedSolutions.Win.Comm.AB.Legacy (ASComm's driver for legacy Allen-Bradley PLCs over
// Ethernet), which no registry serves. The PLC at a route path is the device file devices/<routePath>.txt
// (see DeviceFile); an item's tag holds its elements separated by commas.
using System;
using System.Collections.ObjectModel;
using OutsideLibraries;

namespace AutomatedSolutions.Win.Comm.AB.Legacy
{
    public enum Model { SLC500 = 0, PLC5 = 1, MicroLogix = 2 }

    public enum Quality { Bad, Good }

    public class Device
    {
        public Device(string routePath, Model model, int timeout, int connectTimeout)
        {
            RoutePath = routePath;
            Groups = new OwnedCollection<Group>(g => g.Device = this, g => g.Device = null);
        }

        public string RoutePath { get; }
        public bool Simulate { get; set; }
        public OwnedCollection<Group> Groups { get; }
    }

    public class Group
    {
        public Group(bool active, int updateRate)
        {
            Items = new OwnedCollection<Item>(i => i.Group = this, i => i.Group = null);
        }

        internal Device Device { get; set; }
        public OwnedCollection<Item> Items { get; }
    }

    public class Item : IDisposable
    {
        public Item(string address)
        {
            Address = address;
        }

        internal Group Group { get; set; }
        public string Address { get; }
        public bool Active { get; set; }
        public int Elements { get; set; } = 1;
        public Quality Quality { get; private set; } = Quality.Bad;
        public object[] Values { get; private set; }

        public void Read()
        {
            Quality = Quality.Bad;
            if (Group?.Device == null)
                throw new InvalidOperationException("Item " + Address + " belongs to no device.");

            string[] elements = DeviceFile.Read(Group.Device.RoutePath, Address).Split(',');
            if (elements.Length < Elements)
                throw new InvalidOperationException("Item " + Address + " has fewer than " + Elements + " elements.");

            Values = new object[Elements];
            Array.Copy(elements, Values, Elements);
            Quality = Quality.Good;
        }

        public void Dispose() { }
    }

    /// <summary>A collection that tells each member whom it belongs to.</summary>
    public class OwnedCollection<T> : Collection<T>
    {
        private readonly Action<T> _join;
        private readonly Action<T> _leave;

        internal OwnedCollection(Action<T> join, Action<T> leave)
        {
            _join = join;
            _leave = leave;
        }

        protected override void InsertItem(int index, T item)
        {
            _join(item);
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            _leave(this[index]);
            base.RemoveItem(index);
        }
    }
}

namespace AutomatedSolutions.Win.Comm.AB.Legacy.Net
{
    public enum Driver { Ethernet }

    public class Channel : IDisposable
    {
        public Channel(Driver driver)
        {
            Devices = new Collection<Device>();
        }

        public Collection<Device> Devices { get; }

        public void Dispose() { }
    }
}
