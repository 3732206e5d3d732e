using System.Reflection;
using NordaVo.Platform;
using Xunit.Abstractions;
using Xunit.Sdk;

// The tests act as the person does: on the phone's UI thread, where the app runs.
[assembly: Xunit.TestFramework("NordaVo.Tests.UiThreadTestFramework", "NordaVo.Tests")]

namespace NordaVo.Tests
{
    /// <summary>
    /// Runs the tests, their fixtures among them, on the platform stand-in's UI thread.
    /// </summary>
    public class UiThreadTestFramework : XunitTestFramework
    {
        public UiThreadTestFramework(IMessageSink messageSink)
            : base(messageSink)
        {
        }

        protected override ITestFrameworkExecutor CreateExecutor(AssemblyName assemblyName) => new Executor(assemblyName, SourceInformationProvider, DiagnosticMessageSink);

        private class Executor : XunitTestFrameworkExecutor
        {
            public Executor(AssemblyName assemblyName, ISourceInformationProvider sourceInformationProvider, IMessageSink diagnosticMessageSink)
                : base(assemblyName, sourceInformationProvider, diagnosticMessageSink)
            {
            }

            protected override async void RunTestCases(IEnumerable<IXunitTestCase> testCases, IMessageSink executionMessageSink, ITestFrameworkExecutionOptions executionOptions)
            {
                using var runner = new XunitTestAssemblyRunner(TestAssembly, testCases, DiagnosticMessageSink, executionMessageSink, executionOptions);
                await PlatformHost.UiThread.Run(runner.RunAsync);
            }
        }
    }
}
