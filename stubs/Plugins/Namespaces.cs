// Stand-in for libraries the game imports but uses nothing from (DOTween, an anticheat library,
// localisation assets...). A namespace is importable from another assembly only when it holds a
// public type, so each gets an empty marker class.
namespace DG.Tweening { public static class StandInMarker { } }
namespace NorlaVan.Common.Anticheat { public static class StandInMarker { } }
namespace LanteDor { public static class StandInMarker { } }
namespace TextLocalization { public static class StandInMarker { } }
namespace SimpleLocalization { public static class StandInMarker { } }
