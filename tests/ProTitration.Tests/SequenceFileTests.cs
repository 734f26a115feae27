using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

namespace ProTitration.Tests
{
	public class SequenceFileTests
	{
		/// <summary>Builds a sequence as SequenceForm.NewFile_Sequence does (samples, runs, run time).</summary>
		internal static Sequence NewSequence(SequenceForm sequenceForm, string folder, int sampleCount, int sampleRunCount, float runTime)
		{
			var sequence = new Sequence(sequenceForm);
			sequence.sequenceForm = sequenceForm;
			sequence.FolderToSaveTo = folder;
			sequence.MemberModified = true;
			for (int i = 0; i < sampleCount; i++)
			{
				var sample = new Sample(sequence.sampleList);
				sequence.sampleList.Add(sample);
				sample.Name = "Batch " + sample.IndexInList_1_Based.ToString();
				for (int j = 0; j < sampleRunCount; j++)
				{
					var sampleRun = new SampleRun(sample.sampleRunList);
					sampleRun.fileName = sample.Name + "_R" + sampleRun.IndexInList_1_Based.ToString() + ".sru";
					sampleRun.MemberModified = true;
					sample.sampleRunList.Add(sampleRun);
				}
				sample.RunTime = runTime;
			}
			return sequence;
		}

		[Fact]
		public void Sequence_WithSamplesRunsAndDetectors_IsReadBackWithTheSameContent()
		{
			using (var folder = new TestFolder())
			{
				var mainForm = new MainForm();
				var sequenceForm = new SequenceForm(mainForm, SequenceForm.enum_OpenOrNew.New);
				var sequence = NewSequence(sequenceForm, folder.Path, 2, 2, 10f);
				DetectorData detector = sequence.sampleList[1].sampleRunList[0].detectorDataList[2];
				detector.Name = "HCl";
				detector.detectorPointList.Add(new DetectorPoint(detector.detectorPointList, 0.5f, 2.1f));
				detector.detectorPointList.Add(new DetectorPoint(detector.detectorPointList, 1.0f, 2.3f));
				sequence.quantitationSettings.sampleAmount = 12.5f;
				sequence.Serialize();

				Assert.True(File.Exists(Path.Combine(folder.Path, "sequence_structure.bin")));
				Assert.True(File.Exists(Path.Combine(folder.Path, "Batch 2_R2.sru")));

				var readBack = new Sequence(sequenceForm);
				using (Stream stream = new FileStream(Path.Combine(folder.Path, "sequence_structure.bin"), FileMode.Open))
					Assert.True(readBack.DeSerialize(stream, new BinaryFormatter()));
				Assert.Equal(2, readBack.sampleList.Count);
				Assert.Equal("Batch 2", readBack.sampleList[1].Name);
				Assert.Equal(2, readBack.sampleList[1].sampleRunList.Count);
				Assert.Equal(10f, readBack.sampleList[0].RunTime);
				Assert.Equal(12.5f, readBack.quantitationSettings.sampleAmount);
				Assert.Equal(6, readBack.usedDetectorList.Count);
				DetectorData readDetector = readBack.sampleList[1].sampleRunList[0].detectorDataList[2];
				Assert.Equal("HCl", readDetector.Name);
				Assert.Equal(2, readDetector.detectorPointList.Count);
				Assert.Equal(1.0f, readDetector.detectorPointList[1].time);
				Assert.Equal(2.3f, readDetector.detectorPointList[1].response);
				mainForm.UnLoadDevice();
			}
		}
	}
}
