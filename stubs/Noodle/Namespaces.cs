// Stand-in for the studio's Noodle library: namespaces the project's files import but take nothing from.
namespace Com.Noodle.Graphics { internal static class Namespace { } }
namespace Com.Noodle.Service.Api.GameJson { internal static class Namespace { } }
namespace Noodle.Collections { internal static class Namespace { } }
namespace Noodle.CodeDom.Serialization { internal static class Namespace { } }
namespace Packet { internal static class Namespace { } }
namespace Immortal { internal static class Namespace { } }
