using System.Reflection;
using HarmonyLib;
using Xunit.Sdk;

namespace NordaVo.Tests
{
    /// <summary>
    /// Runs a test whose result hangs on the day on that day, from nine in the morning: DateTime.Now of the test host,
    /// which the app and the services stand-in read, is moved there (patched with Harmony), and its time still runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class OnDayAttribute : BeforeAfterTestAttribute
    {
        private static readonly Lazy<Harmony> clock = new(() =>
        {
            var harmony = new Harmony("NordaVo.Tests.Clock");
            harmony.Patch(AccessTools.PropertyGetter(typeof(DateTime), nameof(DateTime.Now)), postfix: new HarmonyMethod(typeof(OnDayAttribute), nameof(Move)));
            return harmony;
        });

        private static TimeSpan shift;

        private readonly DateTime day;

        public OnDayAttribute(string day) => this.day = DateTime.Parse(day, System.Globalization.CultureInfo.InvariantCulture).AddHours(9);

        public override void Before(MethodInfo methodUnderTest)
        {
            _ = clock.Value;
            shift = TimeSpan.Zero;
            shift = day - DateTime.Now;
        }

        public override void After(MethodInfo methodUnderTest) => shift = TimeSpan.Zero;

        private static void Move(ref DateTime __result) => __result += shift;
    }
}
