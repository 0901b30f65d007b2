// Stands in for the Evolution SDK's lookup records (the SDK is not served here). They can only be loaded or saved
// over a licensed company connection, which can never be made (DatabaseContext.SetLicense always refuses), so
// loading by key and Save() throw; a blank record only holds what is set on it.
using System.Collections.Generic;

namespace Pastel.Evolution
{
    public class SalesRepresentative
    {
        public SalesRepresentative() { }
        public SalesRepresentative(string code) { throw DatabaseContext.NotConnected(); }
        public SalesRepresentative(int id) { throw DatabaseContext.NotConnected(); }

        public int ID { get; private set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public bool OnHold { get; set; }

        public void Save() { throw DatabaseContext.NotConnected(); }
    }

    public class Agent
    {
        public Agent(int id) { throw DatabaseContext.NotConnected(); }

        public int ID { get; private set; }
        public string DisplayName { get; private set; }
        public bool IsActive { get; private set; }
    }

    public class Project
    {
        public Project() { }
        public Project(string code) { throw DatabaseContext.NotConnected(); }

        public string Code { get; set; }
        public string Description { get; set; }
        public string ProjectDescription { get; set; }
        public bool Active { get; set; }

        public void Save() { throw DatabaseContext.NotConnected(); }
    }

    public class Warehouse
    {
        public Warehouse(string code) { throw DatabaseContext.NotConnected(); }

        public string Code { get; private set; }
        public string Description { get; private set; }
    }

    public class CustomerGroup
    {
        public CustomerGroup(int id) { throw DatabaseContext.NotConnected(); }

        public int ID { get; private set; }
        public string Description { get; private set; }
    }

    public class SupplierGroup
    {
        public SupplierGroup(int id) { throw DatabaseContext.NotConnected(); }

        public int ID { get; private set; }
        public string Description { get; private set; }
    }

    public class InventoryGroup
    {
        private InventoryGroup() { }

        public string Code { get; private set; }
    }

    public class WarehouseContext
    {
        private WarehouseContext() { }

        public Warehouse Warehouse { get; private set; }
    }

    public class InventoryItem
    {
        public InventoryItem(string code) { throw DatabaseContext.NotConnected(); }

        public string Code { get; private set; }
        public string Description { get; private set; }
        public bool Active { get; private set; }
        public bool IsServiceItem { get; private set; }
        public bool IsSerialTracked { get; private set; }
        public bool IsWarehouseTracked { get; private set; }
        public InventoryGroup Group { get; private set; }
        public IEnumerable<WarehouseContext> WarehouseContexts { get; private set; }
    }

    public class TaxRate
    {
        public TaxRate(int id) { throw DatabaseContext.NotConnected(); }
    }
}
