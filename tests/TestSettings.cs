// The parts keep process-wide state (the service locator's container, the id generator's table), which tests
// register into; test classes run one after another so that they don't replace each other's registrations.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
