namespace TabTale
{
    /// <summary>
    /// The player's lives: full at first, one taken by a lost level.
    /// </summary>
    public class EnergySystemService
    {
        private const string EnergyKey = "ENERGY";

        [Inject]
        public GeneralParameterConfigModel generalParameterConfigModel { get; set; }

        [Inject]
        public ProgressStateModel progressStateModel { get; set; }

        public int MaxEnergy
        {
            get { return generalParameterConfigModel.GetInt("MaxEnergy", 5); }
        }

        public int Energy
        {
            get
            {
                GameElementData energy = progressStateModel.GetProgress(EnergyKey);
                return energy == null ? MaxEnergy : energy.value;
            }
        }

        public bool IsEnergyFull
        {
            get { return Energy >= MaxEnergy; }
        }

        /// <summary>
        /// Adds lives, up to the full count unless it may go above it.
        /// </summary>
        public void ChargeEnergy(int amount, bool aboveMax = false)
        {
            int energy = Energy + amount;
            progressStateModel.SetProgress(EnergyKey, aboveMax ? energy : System.Math.Min(MaxEnergy, energy));
        }

        public void ConsumeEnergy(int amount)
        {
            progressStateModel.SetProgress(EnergyKey, System.Math.Max(0, Energy - amount));
        }
    }
}
