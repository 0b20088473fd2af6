// The game's managers are static singletons and it reads saves/ from the working folder: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
