namespace Digester
{
    using System;
    using landetro.NSM2012.Core;

    /// <summary>
    /// The daily digest. Once a day, from the digest time of selmcrmi.GlobalConfig.TimeToSendDigests on,
    /// CheckDigest hands "SendDigest" with the day to the service provider, whose alerter composes and sends it.
    /// </summary>
    public class DigestEngine
    {
        private readonly ServiceProvider serviceProvider;
        private DateTime lastDigest = DateTime.Today.AddDays(-1);

        public DigestEngine(ServiceProvider sp)
        {
            serviceProvider = sp;
        }

        public void CheckDigest()
        {
            if (lastDigest < DateTime.Today && DateTime.Now >= selmcrmi.GlobalConfig.TimeToSendDigests)
            {
                lastDigest = DateTime.Today;
                serviceProvider.ProcessData("SendDigest", lastDigest, false, "Main", false);
            }
        }
    }
}
