// The game keeps static state (singletons, events, the engine stand-in's scene), so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
