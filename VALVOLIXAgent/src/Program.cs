namespace VALVOLIX.Agent
{
    using System.Linq;

    using VALVOLIX.Agent.Lanchers;
    using VALVOLIX.Common.ServiceControllers.Implementations;

    public static class Program
    {
        /// <summary>
        /// "console" runs the agent as an application; otherwise it runs as a service.
        /// </summary>
        public static void Main(string[] args)
        {
            var launcher = new HybridLauncher(new AgentLauncher());
            if (args.Contains("console"))
            {
                launcher.StartAsApplication();
            }
            else
            {
                launcher.StartAsService();
            }
        }
    }
}
