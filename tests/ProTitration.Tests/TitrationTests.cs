using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

namespace ProTitration.Tests
{
	/// <summary>Sequence titration, measuring only and a run titrated alone, on the board stand-in (2 mL samples of HCl against 0.1 M NaOH, pumped at the default
	/// 25 % = 2.5 mL/min), and the end point rules the runs rest on.</summary>
	public sealed class TitrationTests : WindowTests
	{
		/// <summary>The stand-in's equivalence volume of 2 mL of acid, read through the program's 2.5 mL/min for its 2.496.</summary>
		static float Equivalence(double acid) => (float)(acid * 2 / 0.1 * 2.5 / 2.496);

		/// <summary>The stand-in's samples, and the user's settings for short runs: no delay before titration, the start prompt only if asked for.</summary>
		void Settings(string acids, bool confirm = false)
		{
			Environment.SetEnvironmentVariable("MP401_SAMPLE_ML", "2");
			Environment.SetEnvironmentVariable("MP401_ACID_M", acids);
			Environment.SetEnvironmentVariable("MP401_LOG", Path.GetFullPath("mp401.log"));
			mainForm.used_DeviceList.secondsDelayBeforeTitration = 0;
			foreach (CalibrationData calibration in mainForm.used_DeviceList[0].calibrationDataList)
				calibration.needConfirmToStart = confirm;
		}

		/// <summary>Each detector found its own sample's end point (channel 1 acids[0], the others acids[1]) and its assay.</summary>
		static void AssertEndPoints(SampleRun sampleRun, double[] acids)
		{
			QuantitationSettings q = sampleRun.quantitationSettings;
			for (int k = 0; k < 6; k++)
			{
				DetectorData detector = sampleRun.detectorDataList[k];
				float volume = Equivalence(acids[k == 0 ? 0 : 1]);
				Assert.InRange(detector.EndPointTitrationVolume, volume - 0.02f, volume + 0.04f);
				Assert.Equal(q.titratorConc * q.titratorFactor * detector.EndPointTitrationVolume / q.sampleAmount * 100f * q.calculationFactor * q.conversionFactor, detector.Assay, 5);
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			foreach (string name in new[] { "MP401_SAMPLE_ML", "MP401_ACID_M", "MP401_LOG" })
				Environment.SetEnvironmentVariable(name, null);
		}

		[Fact]
		public void SequenceTitration_RunsEachSample_FindsEveryDetectorsEndPoint_AndSavesTheRuns()
		{
			Settings("0.005,0.01");
			SequenceForm sequenceForm = NewSequence(seq, 2, 1, 15);
			Sequence sequence = sequenceForm.curSequence;
			Ui.ClickMenu(sequenceForm, "進行", "進行現在的批次序列_滴定");
			// Sample 2 is another acid: the stand-in takes it up when the electrode is next lowered.
			Pump(() => File.Exists("mp401.log") && File.ReadAllText("mp401.log").Contains("DA 0 511"), 30);
			Environment.SetEnvironmentVariable("MP401_ACID_M", "0.01,0.005");
			Pump(() => sequence.startToRun == null, 120);

			string[] log = File.ReadAllLines("mp401.log");
			// Per run: lowered, stirring, motor 0 at 25 %, then motor off, rinse, outputs idle.
			Assert.Equal(12, log.Count(l => l == "DO 7"));
			Assert.Equal(12, log.Count(l => l == "DA 0 511"));
			Assert.Equal("DO 1", log.Last());
			for (int i = 0; i < 2; i++)
			{
				SampleRun sampleRun = sequence.sampleList[i].sampleRunList[0];
				Assert.Null(sampleRun.sampleRunForm);
				sampleRun.CheckToLoadedFormFile();			// read back from its .sru
				AssertEndPoints(sampleRun, i == 0 ? new[] { 0.005, 0.01 } : new[] { 0.01, 0.005 });
				sampleRun.CheckToReleaseFromFile();
			}
		}

		[Fact]
		public void MeasureOnly_RecordsEachStartingPH_WithoutTheMotor_AndEndsItsReadingThread()
		{
			Settings("0.01,0.02");
			SequenceForm sequenceForm = NewSequence(seq, 1, 1, 15);
			Sequence sequence = sequenceForm.curSequence;
			Ui.ClickMenu(sequenceForm, "進行", "進行現在的批次序列_只量測(不滴定)");
			Pump(() => sequence.startToRun == null, 60);

			Assert.DoesNotContain("DA 0 511", File.ReadAllLines("mp401.log"));
			SampleRun sampleRun = sequence.sampleList[0].sampleRunList[0];
			Assert.Null(sampleRun.detectorDataList.startToRun_AI);	// a later titration of this run reads alone
			sampleRun.CheckToLoadedFormFile();
			for (int k = 0; k < 6; k++)
			{
				Assert.Equal(k == 0 ? 2.00f : 1.70f, sampleRun.detectorDataList[k].pH_Original, 2);
				Assert.Empty(sampleRun.detectorDataList[k].detectorPointList);
			}
			sampleRun.CheckToReleaseFromFile();
		}

		[Fact]
		public void StandAloneRun_NoAtTheStartPromptThenTitratedFromItsWindow_FindsTheEndPoints_AndSavesItsFile()
		{
			Settings("0.005,0.01", true);
			SampleRunForm form = NewSingleRun(NewSequence(seq, 1, 1, 15), Path.Combine(folder.Path, "single.sru"));
			SampleRun sampleRun = form.sampleRun;
			Answer(Press("No"), Press("Yes"));
			Ui.ClickMenu(form, "進行", "開始進行單一樣品測試");
			Pump(() => sampleRun.detectorDataList.startToRun == null);
			Ui.ClickMenu(form, "進行", "停止進行中的單一樣品測試"); // the caption the first start left
			Pump(() => sampleRun.detectorDataList.startToRun == null, 60);

			Assert.NotNull(sampleRun.sampleRunForm);
			var readBack = new SampleRun(form.sequenceForm);
			using (Stream stream = File.OpenRead(sampleRun.fileName))
				readBack.DeSerialize(stream, new BinaryFormatter());
			AssertEndPoints(readBack, new[] { 0.005, 0.01 });
		}

		/// <summary>A run not started, whose detectors are fed made-up points: 20 mL of 0.005 M HCl against 0.1 M NaOH
		/// every 0.05 mL from 0 to 2 mL (pH 7.00 at the equivalence, 1.00 mL; 3.62 at 0.95, 10.38 at 1.05, 10.68 at 1.10).</summary>
		SampleRun NewRun() => new SampleRun(new SequenceForm(mainForm, SequenceForm.enum_OpenOrNew.New));

		static float PH(int i)
		{
			double d = (0.005 * 20 - 0.1 * 0.05 * i) / (20 + 0.05 * i);
			return (float)-Math.Log10((d + Math.Sqrt(d * d + 4e-14)) / 2);
		}

		static void Feed(DetectorPointList points, bool falling)
		{
			for (int i = 0; i <= 40; i++)
				points.Add(new DetectorPoint(points, 0.05f * i, falling ? 14 - PH(i) : PH(i)));
		}

		[Fact]
		public void EndPoint_InPHMode_IsTheFirstPointPastTheEndPointPH_InEitherDirection_AndTheRunStopsAtTheMaximumVolume()
		{
			SampleRun run = NewRun();
			CalibrationDataList calibrations = mainForm.used_DeviceList[0].calibrationDataList;
			calibrations[1].pH_EndPoint = 5; calibrations[1].pH_toStop = 3;		// an acid titrant: pH falls
			calibrations[2].pH_toStop = calibrations[2].pH_EndPoint;				// no direction: never an end point
			QuantitationSettings q = run.quantitationSettings;
			q.titratorConc = 0.1f; q.titratorFactor = 1.02f; q.sampleAmount = 2f; q.calculationFactor = 1f; q.conversionFactor = 0.5f;
			run.RunTime = 1.5f;
			DetectorDataList list = run.detectorDataList;
			for (int k = 0; k < 3; k++)
			{
				Feed(list[k].detectorPointList_AIBf1, k == 1);
				list[k].TransferFromADBufferAndCheckForEndPointDetermination(mainForm, run, null);
				Assert.Equal(k < 2, list.isNotAskedToStop.WaitOne(0));				// only channel 3 went past 1.5 mL
			}

			Assert.Equal(1.05f, list[0].EndPointTitrationVolume, 4);					// pH 8.1 passed at 1.05 mL
			Assert.Equal(0.1f * 1.02f * 1.05f / 2f * 100f * 1f * 0.5f, list[0].Assay, 4);
			Assert.True(list[0].endPointDetected);									// pH 8.6 passed at 1.10 mL: the points stop there
			Assert.Equal(23, list[0].detectorPointList.Count);
			Assert.Equal(1.05f, list[1].EndPointTitrationVolume, 4);
			Assert.Equal(-1f, list[2].EndPointTitrationVolume);
			Assert.Equal(41, list[2].detectorPointList.Count);
		}

		[Fact]
		public void EndPoint_InDerivativeMode_IsTheMiddleOfTheJump_LiveAndWhenRecalculated()
		{
			SampleRun run = NewRun();
			for (int k = 0; k < 2; k++)
				mainForm.used_DeviceList[0].calibrationDataList[k].autoEndPointDetermination = true;	// sensitivities 80, 0.5 mL
			DetectorDataList list = run.detectorDataList;
			Feed(list[0].detectorPointList_AIBf1, false);
			list[0].TransferFromADBufferAndCheckForEndPointDetermination(mainForm, run, null);
			// The second derivative jumps from 0.90 to 1.05 mL; the jump is closed 0.5 mL later, at the 35th point.
			Assert.Equal(0.975f, list[0].EndPointTitrationVolume, 4);
			Assert.True(list[0].endPointDetected);
			Assert.Equal(35, list[0].detectorPointList.Count);

			Feed(list[1].detectorPointList, false);			// 進行 > 重新計算滴定當量點 on stored points, and pH mode
			Feed(list[2].detectorPointList, false);
			list.UpdateEndPoint();
			Assert.Equal(0.975f, list[1].EndPointTitrationVolume, 4);
			Assert.True(list[1].endPointDetected);
			Assert.Equal(1.05f, list[2].EndPointTitrationVolume, 4);
		}

		[Fact]
		public void MotorSpeed_GivesEveryChannelTheFlowRateOfItsOwnCalibration()
		{
			CalibrationDataList calibrations = mainForm.used_DeviceList[0].calibrationDataList;
			calibrations[3].speed_25_ml_min = 3f;
			MP401.DA_Volt(mainForm.deviceList[0], mainForm.deviceList[0].hDevice, 0, 25f);	// motor 0 feeds every channel
			Assert.Equal(new[] { 2.5f, 2.5f, 2.5f, 3f, 2.5f, 2.5f }, Enumerable.Range(0, 6).Select(i => calibrations[i].flowRate_Latest));
			MP401.DA_Volt(mainForm.deviceList[0], mainForm.deviceList[0].hDevice, 0, 0f);
		}
	}
}
