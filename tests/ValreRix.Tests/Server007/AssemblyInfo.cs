using Xunit;

// the database fixtures set up the static entity metadata; one test class at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]
