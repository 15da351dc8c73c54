/*
 * Computes theoretical knock frequencies, one per entry in RADIAL_MODES, from cylinder bore,
 * gamma, gas temperature and specific gas constant. Each input setter recalculates every frequency
 * in place before raising its own change notification, so TheoreticalFrequencies always reflects
 * the current inputs. Each input has a command that resets it to its default constant through the
 * setter, which triggers the same recalculation.
 */
using MotoSim.Common.Commands;
using MotoSim.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace BelvoRo.Core.ViewModels
{
	public sealed class TheoreticalKnockSpectrumBandsFormulaViewModel : INotifyPropertyChanged
	{
		public const double DEFAULT_CYLINDER_BORE = 105.0;
		public const double DEFAULT_GAMMA = 1.4;
		public const double DEFAULT_PHASE_TEMPERATURE = 2300.0;
		public const double DEFAULT_SPECIFIC_GAS_CONSTANT = 296.0;	

		/// <summary>
		/// One frequency is produced per entry, in this order; the constructor sizes the frequency
		/// collection from this length.
		/// </summary>
		public static double[] RADIAL_MODES = { 1.84, 3.054, 3.832, 4.201, 5.332, 6.42, 6.71 };

		private double mCylinderBore;
		private double mGamma;
		private double mPhaseTemperature;
		private double mSpecificGasConstant;
		/// <summary>
		/// Created once and updated by index, so bindings keep the same instance and its count
		/// stays RADIAL_MODES.Length.
		/// </summary>
		private ObservableCollection<double> mTheotericalFrequencies;
		private ICommand mRevertCylinderBoreToDefaultValueCommand;
		private ICommand mRevertGammaToDefaultValueCommand;
		private ICommand mRevertPhaseTemperatureToDefaultValueCommand;
		private ICommand mRevertSpecificGasConstantToDefaultValueCommand;

		public ICommand RevertCylinderBoreToDefaultValueCommand
		{
			get { return mRevertCylinderBoreToDefaultValueCommand; }
		}
		public ICommand RevertGammaToDefaultValueCommand
		{
			get { return mRevertGammaToDefaultValueCommand; }
		}
		public ICommand RevertPhaseTemperatureToDefaultValueCommand
		{
			get { return mRevertPhaseTemperatureToDefaultValueCommand; }
		}
		public ICommand RevertSpecificGasConstantToDefaultValueCommand
		{
			get { return mRevertSpecificGasConstantToDefaultValueCommand; }
		}

		/// <summary>
		/// Bore of Engine Cylinder in mm
		/// </summary>
		public double CylinderBore
		{
			get { return mCylinderBore; }
			// Recalculating before notifying means a listener to "CylinderBore" already sees the
			// new frequencies.
			set
			{
				mCylinderBore = value;
				Update();
				UpdateProperty("CylinderBore");
			}
		}
		/// <summary>
		/// Adiabatic Gas Constant
		/// </summary>
		public double Gamma
		{
			get { return mGamma; }
			set
			{
				mGamma = value;
				Update();
				UpdateProperty("Gamma");
			}
		}
		/// <summary>
		/// Temperature of Exhaust Gas for Estimate of Speed of Sound in Engine K
		/// </summary>
		public double PhaseTemperature
		{
			get { return mPhaseTemperature; }
			set
			{
				mPhaseTemperature = value;
				Update();
				UpdateProperty("PhaseTemperature");
			}
		}
		/// <summary>
		/// Specific gas constant J/kg/K
		/// </summary>
		public double SpecificGasConstant
		{
			get { return mSpecificGasConstant; }
			set
			{
				mSpecificGasConstant = value;
				Update();
				UpdateProperty("SpecificGasConstant");
			}
		}
		public IEnumerable<double> TheoreticalFrequencies
		{
			get { return mTheotericalFrequencies; }
		}

		public TheoreticalKnockSpectrumBandsFormulaViewModel()
		{
			mCylinderBore = DEFAULT_CYLINDER_BORE;
			mGamma = DEFAULT_GAMMA;
			mPhaseTemperature = DEFAULT_PHASE_TEMPERATURE;
			mSpecificGasConstant = DEFAULT_SPECIFIC_GAS_CONSTANT;
			// Filled with zeros first because Update assigns by index and needs each slot to
			// exist.
			mTheotericalFrequencies = new ObservableCollection<double>();

			for (int i = 0; i < RADIAL_MODES.Length; i++)
				mTheotericalFrequencies.Add(0.0);

			// Fields are set directly above, so construction raises no property events apart from
			// the one inside Update.
			Update();

			mRevertCylinderBoreToDefaultValueCommand = new RelayCommand(x => { CylinderBore = DEFAULT_CYLINDER_BORE; }, x => true);
			mRevertGammaToDefaultValueCommand = new RelayCommand(x => { Gamma = DEFAULT_GAMMA; }, x => true);
			mRevertPhaseTemperatureToDefaultValueCommand = new RelayCommand(x => { PhaseTemperature = DEFAULT_PHASE_TEMPERATURE; }, x => true);
			mRevertSpecificGasConstantToDefaultValueCommand = new RelayCommand(x => { SpecificGasConstant = DEFAULT_SPECIFIC_GAS_CONSTANT; }, x => true);
		}

		/// <summary>
		/// Speed of sound c = sqrt(gamma * T * R); each frequency is c * mode / (pi * bore in
		/// metres), rounded to whole hertz. Defaults: c = sqrt(1.4 * 2300 * 296) = 976.28, pi *
		/// 0.105 = 0.32987, first mode 976.28 * 1.84 / 0.32987 = 5445.7, stored as 5446.
		/// </summary>
		private void Update()
		{
			// Bore is in mm, hence the 1e-3. A zero bore divides by zero and yields infinity; a
			// negative gamma, temperature or gas constant product gives NaN from Math.Sqrt.
			var bore = Math.PI * CylinderBore * 1e-3;
			var c = Math.Sqrt(Gamma * PhaseTemperature * SpecificGasConstant);

			for (int i = 0; i < RADIAL_MODES.Length; i++)
			{
				var m = RADIAL_MODES[i];
				var f = c * m / bore;
				// Replacing items rather than rebuilding keeps the collection instance; each
				// assignment raises its own collection change.
				mTheotericalFrequencies[i] = Math.Round(f, 0);
			}
			UpdateProperty("TheoreticalFrequencies");
		}

		public event PropertyChangedEventHandler PropertyChanged;
		private void UpdateProperty(String propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
