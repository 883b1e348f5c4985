using System;

namespace TabTale
{
    /// <summary>
    /// The player's lives: full at first, one taken by a lost level; below the most, one comes back
    /// each refill time, counted on the server's clock, also while the game is closed.
    /// </summary>
    public class EnergySystemService
    {
        private const string EnergyKey = "ENERGY";
        private const string RefillKey = "ENERGY_REFILL";
        private static readonly DateTime Epoch = new DateTime(2000, 1, 1);

        [Inject]
        public GeneralParameterConfigModel generalParameterConfigModel { get; set; }

        [Inject]
        public ProgressStateModel progressStateModel { get; set; }

        [Inject]
        public TickerService tickerService { get; set; }

        [Inject]
        public ServerTime serverTime { get; set; }

        [Inject]
        public EnergyChargeCompleteSignal energyChargeCompleteSignal { get; set; }

        private bool refilling;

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

        private int RefillSeconds
        {
            get { return generalParameterConfigModel.GetInt("EnergyRefillSeconds", 1200); }
        }

        /// <summary>
        /// A refill saved before the game closed goes on; the lives it owes come on the next frames.
        /// </summary>
        [PostConstruct]
        public void Init()
        {
            GameElementData refill = progressStateModel.GetProgress(RefillKey);
            if (refill != null && !IsEnergyFull)
            {
                StartRefill(Epoch.AddSeconds(refill.value));
            }
        }

        public void ConsumeEnergy(int amount)
        {
            progressStateModel.SetProgress(EnergyKey, Math.Max(0, Energy - amount));
            if (!refilling && !IsEnergyFull)
            {
                StartRefill(serverTime.GetLocalTime().AddSeconds(RefillSeconds));
            }
        }

        /// <summary>
        /// Adds lives up to the most, or past it when asked; full energy stops the refill.
        /// </summary>
        public void ChargeEnergy(int amount, bool aboveMax = false)
        {
            int energy = Energy + amount;
            progressStateModel.SetProgress(EnergyKey, aboveMax ? energy : Math.Min(MaxEnergy, energy));
            if (IsEnergyFull)
            {
                refilling = false;
                tickerService.StopTimer(tickerService.EnergyTimerID);
            }
            energyChargeCompleteSignal.Dispatch();
        }

        private void StartRefill(DateTime end)
        {
            refilling = true;
            progressStateModel.SetProgress(RefillKey, (int)(end - Epoch).TotalSeconds);
            tickerService.StartTimer(tickerService.EnergyTimerID, end, () => OnRefillTime(end));
        }

        private void OnRefillTime(DateTime end)
        {
            refilling = false;
            ChargeEnergy(1, false);
            if (!IsEnergyFull)
            {
                StartRefill(end.AddSeconds(RefillSeconds));
            }
        }
    }
}
