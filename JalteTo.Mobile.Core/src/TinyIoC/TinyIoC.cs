/*
 * Option enums for the TinyIoC container: how to handle duplicate registrations, failed named
 * resolutions and unregistered types.
 */
#undef EXCEPTIONS_AS_ASSERTS
using System.Linq.Expressions;
namespace TinyIoC {
    public enum DuplicateImplementationActions {
        RegisterSingle,

        RegisterMultiple,

        Fail,
    }

    public enum NamedResolutionFailureActions {
        AttemptUnnamedResolution,

        Fail,
    }

    public enum UnregisteredResolutionActions {
        AttemptResolve,
        Fail,
        GenericsOnly,
    }
}
