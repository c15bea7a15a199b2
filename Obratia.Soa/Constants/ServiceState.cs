/*
 * Four reachability states a service can be reported in.
 */
namespace Obratia.Soa.Constants {
    public enum ServiceState {
        
        Online,
        
        Unreachable,
        
        Restarting,
        
        MaintenanceMode,
    }
}
