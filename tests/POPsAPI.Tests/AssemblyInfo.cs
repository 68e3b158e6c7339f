// Mono WinForms and the library's shared state (Initializer.clsOrdCommon) allow one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
