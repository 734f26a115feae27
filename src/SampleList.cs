/*
 * A bindable list of Sample objects that raises ListChanged when records are added, deleted or
 * changed, and sets MemberModified on each edit. Saving writes base data, the count and then each
 * sample; loading reads them back in the same order and rebuilds the samples with this list as
 * their parent. Inserting a sample sets its OwnerList, which lets the sample report its own index
 * when it changes.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;

using DevExpress.XtraEditors.Repository;
using DevExpress.Data;
using DevExpress.XtraEditors.Controls;
using System.Windows.Forms;


namespace ProTitration
{
[Serializable]
public class SampleList : CC_CollectionBase, IXtraListNotify
{
    public int defaultValue = 8;

    //IXtraListNotify
    [field: NonSerialized]
    public event ListChangedEventHandler ListChanged;


    public SampleList(Object parent) : base(parent)
    {
    }


    /// <summary>
    /// With a null stream only each sample's Serialize is called, with no base data and no count.
    /// </summary>
    public void Serialize(Stream stream, IFormatter formatter)
    {
        if (stream != null)
        {
            base.Serialize(stream, formatter);
             
            // The count goes first so DeSerialize knows how many samples to read.
            formatter.Serialize(stream, this.Count);
            for (int i = 0; i < this.Count; i++)
            {
                this[i].Serialize(stream, formatter);
            }
        }
        else
        {
            for (int i = 0; i < this.Count; i++)
            {
                this[i].Serialize(stream, formatter);
            }
        }
    }
    /// <summary>
    /// Fills current SampleList from the provided stream
    /// </summary>
    /// <param name="stream">source stream</param>
    /// <param name="formatter">A <see cref="System.Runtime.Serialization.IFormatter"/> instance</param>
    /// <returns>TRUE if serializatioon is OK, FALSE otherwise</returns>
    public bool DeSerialize(Stream stream, IFormatter formatter)
    {
        base.DeSerialize(stream, formatter);
        
        // Clear sets MemberModified, which is cleared again after loading.
        this.Clear();
        int count = (int)formatter.Deserialize(stream);    // number of samples
        for (int i = 0; i < count; i++)
        {
            // Added before loading so the sample already has its OwnerList and index; this list as
            // parent is what IndexInList casts to.
            this.Add(new Sample(this));
            this[i].DeSerialize(stream, formatter);
        }

        MemberModified = false;
        return true;
    }
    protected override void OnInsertComplete(int index, Object value)
    {
        base.OnInsertComplete(index, value);
		Sample sample = value as Sample;
		// Links the sample back to the list so its OnRecordChanged can raise ItemChanged with its
		// index.
		if(sample != null)
			sample.OwnerList = this;
        OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
        MemberModified = true;
    }
    protected override void OnRemoveComplete(int index, Object value)
    {
        base.OnRemoveComplete(index, value);
        OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
        MemberModified = true;
    }
    protected internal void OnRecordChanged(ListChangedEventArgs e)
    {
        // With no subscribers, nothing is raised.
        if(ListChanged != null)
            ListChanged(this, e);
    }

    public int Add(Sample sample)
    {
        MemberModified = true;
        return List.Add(sample);
    }
    public bool Contains(Sample sample)
    {
        return List.Contains(sample);
    }
    public void Remove(Sample sample)
    {
        List.Remove(sample);
        MemberModified = true;
    }
    public void Clear()
    {
        List.Clear();
        MemberModified = true;
    }
    public void Insert(int index, Sample sample)
    {
        List.Insert(index, sample);
        MemberModified = true;
    }
    public int IndexOf(Object value)
    {
        return List.IndexOf(value);
    }
    public Sample this[int index]
    {
        get { return (Sample)List[index]; }
        set { List[index] = value; }
    }
	public Sample NextSample(Sample sample)
	{
		int i = IndexOf(sample);
        // With 3 samples, the one at index 2 gives null, and so does a sample not in the list
        // (index -1).
        if(i >= 0 && (i+1) < this.Count)
			return this[i + 1];
        else
            return null;
	}
	public Sample PreviousSample(Sample sample)
	{
		int i = IndexOf(sample);
        // The first sample gives null, and so does an absent one, since -1 - 1 is below zero.
        if(i-1 >= 0)
			return this[i - 1];
		else
			return null;
	}
}
}
