// Namespaces of the framework that files import and use nothing from.
namespace DALRARA.SwitchBlade.Util.Json.Tools { }
namespace DALRARA.SwitchBlade.Events.Tools { }
namespace DALRARA.SwitchBlade.Util.Array { }
namespace DALRARA.SwitchBlade.Util.KeyValue { }
namespace DALRARA.SwitchBlade.Mobile.OnUpdate { }
namespace DALRARA.SwitchBlade.AnalyticsService { }
namespace DALRARA.SwitchBlade.PurchaseService { }
namespace DALRARA.SwitchBlade.Billing { }
namespace DALRARA.SwitchBlade.Util.Algorithms { }
namespace DALRARA.SwitchBlade.Control { }
namespace DALRARA.SwitchBlade.Util.Timers { }
namespace DALRARA.Timers { }
