// The stand-in engine is one static player (frames, scenes, PlayerPrefs): tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
