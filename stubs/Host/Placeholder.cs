namespace StandIn { internal static class Placeholder {} }
