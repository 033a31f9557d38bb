// Stand-in for the maker's licence key validator (its key algorithm was not shipped).
// It refuses every key: no key is valid, nothing is allowed, and nothing passes it.
namespace selmcrmi.LicenseValidator
{
    /// <summary>
    /// Validates a licence key. This stand-in refuses every key.
    /// </summary>
    public class LicenseValidator
    {
        public LicenseValidator(string key)
        {
        }

        public bool IsValid
        {
            get { return false; }
        }

        public bool IsExpired
        {
            get { return false; }
        }

        public bool IsEvaluation
        {
            get { return false; }
        }

        public bool IsUnlimited
        {
            get { return false; }
        }

        public int ServersAllowed
        {
            get { return 0; }
        }

        public int WorkstationsAllowed
        {
            get { return 0; }
        }

        public int ComputersAllowed
        {
            get { return 0; }
        }

        public int EvaluationDays
        {
            get { return 0; }
        }

        public int DaysPassed
        {
            get { return 0; }
        }
    }
}
