/*
 * Checks the logger and its properties directly, with no forms shown: a test that needs a probe
 * sets ProbeStandIn.SETTING and then builds a PrimeProbe2Logger, and the teardown clears the
 * setting so that no probe outlives its test. Conversions are checked with worked numbers, limits
 * by their messages and the ok flag, readback by its result codes, and programming by what the
 * attached probe holds afterwards.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;
using Valmebex.Logger;
using Valmebex.Logger.PrimeProbe2;
using Valmebex.Logger.Probe;

namespace Tests
{
	/// <summary>
	/// The rules the forms rest on: calculations, limits, factors, readback results and change reports.
	/// </summary>
	[TestFixture]
	public class LoggerTests
	{
		[TearDown]
		public void DetachProbe()
		{
			Environment.SetEnvironmentVariable(ProbeStandIn.SETTING, null);
		}

		/// <summary>
		/// The probe is looked up from this setting when the logger's link opens, not when the
		/// logger is built, so changing the setting later swaps the probe that the same logger
		/// reaches.
		/// </summary>
		private static PrimeProbe2Logger Attach(string probe)
		{
			Environment.SetEnvironmentVariable(ProbeStandIn.SETTING, probe);
			return new PrimeProbe2Logger(CommsType.Serial);
		}

		[Test]
		public void CalculationsUseCentimetresPerSecondAndUSGallonsPerMinute()
		{
			// 100 mm at 1 m/s: pi / 4 x 0.1^2 m2 x 1 m/s = 0.0078540 m3/s = 124.488 US gpm = 7.854 l/s,
			// which at 10 Hz is 0.7854 litres a pulse.
			PrimeProbe2Logger logger = new PrimeProbe2Logger(CommsType.Serial);
			Assert.AreEqual(124.488, logger.CalculateFlow(100, 100), 0.001);
			// Velocity undoes flow: 124.488 US gpm through 100 mm gives back 100 cm/s, and a zero
			// diameter gives 0.
			Assert.AreEqual(100, logger.CalculateVelocity(100, 124.488), 0.001);
			Assert.AreEqual(0, logger.CalculateVelocity(0, 124.488));
			Assert.AreEqual(0.7854, logger.CalculateFcal(124.488, new LoggerType(LoggerInfo.eType.Hz10).CurrentLogger), 0.0001);
			// The cut-off threshold is scaled by 100 each way: 0.03 becomes 3.0, and 3.0 comes
			// back as 0.03.
			Assert.AreEqual(3.0, logger.CalculateCutOffThreshold(0.03), 1e-9);
			Assert.AreEqual(0.03, logger.UnCalculateCutOffThreshold(3.0), 1e-9);
		}

		[Test]
		public void LimitsPassInRangeAndFlagTheRest()
		{
			Limit limit = new PP2Properties().limitPipeDiameter;
			bool ok = true;
			// Both bounds pass, for text and for numbers alike, and a pass returns an empty
			// string.
			Assert.AreEqual("", limit.CheckLimit("50", ref ok));
			Assert.AreEqual("", limit.CheckLimit(10000, ref ok));
			Assert.IsTrue(ok);

			// A value outside the range returns a message ending in the range, here 50-10000, and
			// clears ok.
			StringAssert.EndsWith("50-10000", limit.CheckLimit("49", ref ok));
			Assert.IsFalse(ok);

			// ok is set again so that the empty text is seen to clear it on its own.
			ok = true;
			Assert.AreNotEqual("", limit.CheckLimit("", ref ok));
			Assert.IsFalse(ok);
		}

		[Test]
		public void AutomaticFactorsFollowPipeAndInsertionUntilSwitchedOff()
		{
			// A 25 mm stem blocks a tenth of a 250 mm pipe, halfway in at the centre line.
			PP2Properties properties = new PP2Properties();
			properties.PipeDiameter = 250;
			Assert.AreEqual(0.95, properties.InsertionFactor, 1e-9);
			Assert.AreEqual(0.8167, properties.ProfileFactor, 1e-9);

			// The second position raises the insertion factor to 0.9879 and the profile factor to
			// 1.0.
			properties.InsertionPosition = SensorInsertion.GetPositions(false)[1];
			Assert.AreEqual(0.9879, properties.InsertionFactor, 1e-9);
			Assert.AreEqual(1.0, properties.ProfileFactor, 1e-9);

			// With automatic factors off, a new diameter leaves the insertion factor where it was.
			properties.AutomaticFactors = false;
			properties.PipeDiameter = 500;
			Assert.AreEqual(0.9879, properties.InsertionFactor, 1e-9);
		}

		[Test]
		public void ReadAllTellsAMissingProbeFromAWrongSensor()
		{
			// No probe gives ReadbackFail; model 24 where PrimeProbe2 is expected, and model 16 on
			// usb with the last argument true, both give WrongSensorFound.
			Assert.AreEqual(PrimeProbe2Logger.ReadBackResult.ReadbackFail, Attach(null).ReadAll(null, SensorModel.Unknown, false));
			Assert.AreEqual(PrimeProbe2Logger.ReadBackResult.WrongSensorFound, Attach("link=serial:1;model=24").ReadAll(null, SensorModel.PrimeProbe2, false));
			Assert.AreEqual(PrimeProbe2Logger.ReadBackResult.WrongSensorFound, Attach("link=usb;model=16").ReadAll(null, SensorModel.Unknown, true));
		}

		[Test]
		public void ProgramAllWritesOnlyToTheProbeReadBack()
		{
			PrimeProbe2Logger logger = Attach("link=serial:1;serial=PP2-1001");
			Assert.AreEqual(PrimeProbe2Logger.ReadBackResult.ReadbackOk, logger.ReadAll(null, SensorModel.Unknown, false));
			logger.Properties.PipeDiameter = 300;

			// The attached probe now reports PP2-1002, so programming for PP2-1001 writes nothing,
			// leaves one error message and keeps PIPED at 100.
			Environment.SetEnvironmentVariable(ProbeStandIn.SETTING, "link=serial:1;serial=PP2-1002");
			Assert.IsFalse(logger.ProgramAll(null, "PP2-1001"));
			Assert.AreEqual(1, logger.ErrorMessages.Count);
			Assert.AreEqual("100", ProbeStandIn.Attached["PIPED"]);

			Assert.IsTrue(logger.ProgramAll(null, "PP2-1002"));
			// The diameter is zeroed first, so the 300 can only come from the probe's readback.
			logger.Properties.PipeDiameter = 0;
			logger.ReadAll(null, SensorModel.Unknown, false);
			Assert.AreEqual(300, logger.Properties.PipeDiameter);
		}

		[Test]
		public void EqualToReportsEachSettingUnderTheCommandOfItsField()
		{
			PP2Properties sent = new PP2Properties();
			// The clone starts equal, so only the three changed fields are reported; AreEquivalent
			// ignores their order.
			PP2Properties held = (PP2Properties)sent.Clone();
			held.TimeConstant = 2.6;
			held.InsertionPosition = SensorInsertion.GetPositions(false)[1];
			held.Output2 = Outputs.GetOutputs()[2];

			List<PrimeProbe2Commands.Commands> commands = sent.EqualTo(held).ConvertAll(change => change.Command);
			CollectionAssert.AreEquivalent(new[] { PrimeProbe2Commands.Commands.Command_S_Time_const,
				PrimeProbe2Commands.Commands.CmdSensorInsertion, PrimeProbe2Commands.Commands.ProgramOutput2 }, commands);
		}
	}
}
