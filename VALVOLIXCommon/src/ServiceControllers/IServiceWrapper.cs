/*
 * Declares three read-only strings: a name, a display name and a path.
 */
namespace VALVOLIX.Common.ServiceControllers {
    public interface IServiceWrapper {
        
        string DisplayName {
            get;
        }
        
        string Name {
            get;
        }
        
        string Path {
            get;
        }
    }
}
