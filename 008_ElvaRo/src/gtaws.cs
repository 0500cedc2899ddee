// gtaws: the caller type that UserInteractiveObject.ProcessUserInteraction takes under 008's name. It is the core's
// PositionOverStatus (same values: apois = NotOver, apoit = Unknown, members aliased there).
global using gtaws = ElvaRo.Common.InternalEnums.PositionOverStatus;
