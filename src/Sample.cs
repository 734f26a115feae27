/*
 * Holds one sample's list of runs and its run time, saves and loads them, and runs them one after
 * another on a worker thread. StartToRun starts each run only when allowNextSampleRunToRun is set,
 * closes that gate first, opens the run's form on the UI thread, and then starts the run's
 * detector thread. The loop ends when StopToRun resets isNotAskedToStop, or when the gate opens
 * again after the last run. Cleanup stops any detector thread still going, restores both events
 * and releases the parent sequence's allowNextSampleToRun.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;

using DevExpress.XtraEditors.Controls;

namespace ProTitration
{
[Serializable]
public class Sample : MBRObj
{
    private SampleList ownerList = null;

    public SampleRunList sampleRunList = null;
    
    public Sequence sequence = null;

    public float runTime = 15.0f;
    
    public string deleteName = null;
    
    /// <summary>
    /// Gate between runs: StartToRun resets it before starting each run and moves on only once it
    /// has been set again.
    /// </summary>
    public ManualResetEvent allowNextSampleRunToRun = new ManualResetEvent(true);
    /// <summary>
    /// Set means keep looping; reset ends the StartToRun loop, which sets it back before returning.
    /// </summary>
    public ManualResetEvent isNotAskedToStop = new ManualResetEvent(true);
    public Thread startToRun = null;
    public SampleRun runningSampleRun = null;


    public Sample(Object parent) : base(parent)
    {
		sampleRunList = new SampleRunList(this);
    }
    public Sample(Object parent, int intValue, TimeSpan recordedElapsedTime) : base(parent)
    {
    }

    public void OnRecordChanged()
    {
		if(OwnerList != null)
	        OwnerList.OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, OwnerList.IndexOf(this)));
    }

    /// <summary>
    /// The order here, base data then run list then runTime, must match what DeSerialize reads; a
    /// null stream only passes on to the run list.
    /// </summary>
    public override void Serialize(Stream stream, IFormatter formatter)
    {
        if (stream != null)
        {
            base.Serialize(stream, formatter);
            sampleRunList.Serialize(stream, formatter);
            formatter.Serialize(stream, this.runTime);
        }
        else
        {
            sampleRunList.Serialize(stream, formatter);
        }
    }
    public override bool DeSerialize(Stream stream, IFormatter formatter)
    {
        base.DeSerialize(stream, formatter);
        sampleRunList.DeSerialize(stream, formatter);
        this.runTime = (float)formatter.Deserialize(stream);
      

        // Loading assigns the runTime field directly, and the flag is cleared so the loaded sample
        // reads as unchanged.
        MemberModified = false;
        return true;
    }


    internal SampleList OwnerList
    {
        get { return ownerList; }
        set { ownerList = value; }
    }

    public int IndexInList
    {
         // Assumes the parent is a SampleList; a sample not in it gets -1.
         get{ return ((SampleList)parent).IndexOf(this);}
    }

	public int IndexInList_1_Based
	{
		get{ return ((SampleList)parent).IndexOf(this)+1;}
	}

    public String Name
    {
        get { return name; }
        set 
        {
            // The old name is kept in deleteName before it is overwritten, and every run's
            // fileName follows the new name.
            deleteName = name;
            name = value;
            for (int i = 0; i < sampleRunList.Count; i++)
            {
                sampleRunList[i].fileName = name;
            }
            MemberModified = true;
        }
    }

    public float RunTime
    {
        get { return runTime; }
        set 
        { 
            // Every run is given the sample's run time so they stay in step.
            runTime = value;
            for (int i = 0; i < sampleRunList.Count; i++)
            {
                sampleRunList[i].runTime = runTime;
            }
            MemberModified = true;
        }
    }

    public void StartToRun()
    {
        // Both ancestors are looked up by type name; the code below uses them without a null
        // check.
        Sequence seq = (Sequence)this.Get_ParentObject("Sequence");
        SequenceForm seqForm = (SequenceForm)this.Get_ParentObject("SequenceForm");

        int sampleRunIndex = 0;

        while (isNotAskedToStop.WaitOne(0, true))
        {
            // Once every run has been started, the loop waits for the gate once more so the last
            // run is released before the loop ends.
            if (sampleRunIndex == sampleRunList.Count)// all SampleListRun are run or stop
            {
                if (allowNextSampleRunToRun.WaitOne(0, true))
                {
                    isNotAskedToStop.Reset();
                    break;
                }
                else
                {
                    Thread.Sleep(200);
                }
                continue;
            }

            if (!allowNextSampleRunToRun.WaitOne(0, true))
            {
                Thread.Sleep(200);
                continue;
            }

            // Closed before the run starts, so the next pass waits until the gate is set again.
            allowNextSampleRunToRun.Reset();

            runningSampleRun = sampleRunList[sampleRunIndex];

            // Opening the form is passed to the UI thread; this thread blocks until the call
            // finishes and then until the run signals that its form is loaded.
            IAsyncResult openFormResult = seqForm.BeginInvoke(seqForm.openOrCloseSampleRunForm_Delegate, new Object[] {runningSampleRun, true});
            openFormResult.AsyncWaitHandle.WaitOne();
            runningSampleRun.loaded_sampleRunForm.WaitOne();
            
            
            runningSampleRun.curSample = this;

            // The detector work runs on its own thread; this loop does not wait for it.
            runningSampleRun.detectorDataList.startToRun = new Thread(new ThreadStart(runningSampleRun.detectorDataList.StartToRun));
            runningSampleRun.detectorDataList.startToRun.Start();

            sampleRunIndex++;

            Thread.Sleep(200);
            Thread.Sleep(200);
        }//while

        
        // Reopened so a later StartToRun is not blocked at its first run.
        allowNextSampleRunToRun.Set();

        if (runningSampleRun != null)
        {
            if (runningSampleRun.detectorDataList.startToRun != null)
            {
                // Polls until the detector list clears its thread reference, so the sequence is
                // released only after that.
                runningSampleRun.detectorDataList.StopToRun();

                while (runningSampleRun.detectorDataList.startToRun != null)
                {
                    Thread.Sleep(100);
                }


            }

        }
       
        runningSampleRun = null;

        

        isNotAskedToStop.Set();

        startToRun = null;
       
        // Released last so the sequence can move on only after this sample's cleanup.
        seq.allowNextSampleToRun.Set();
    }

   public void StopToRun()
   {
       // Only a set event is reset; StartToRun sees this at its next loop check.
       if (isNotAskedToStop.WaitOne(0, true))
       {
           isNotAskedToStop.Reset();
       }
   }


}
}
