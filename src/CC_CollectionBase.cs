/*
 * Provides a collection base that sits under a parent object and passes state up to it by
 * reflection. Setting either modified flag to true sets the property of the same name on the
 * parent, and the save-folder settings fall back to the parent's values when they are not set
 * locally. Get_ParentObject walks up the parent chain by type name. Serialize writes version, name
 * and the modification log in that order, DeSerialize reads them back in the same order, and both
 * then clear MemberModified.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace ProTitration
{
	/// <summary>
	/// Summary description for CollectionBase.
	/// </summary>
	public class CC_CollectionBase : CollectionBase
	{
		public  object parent;

		/// <summary>
		/// Returns null; no item is created here.
		/// </summary>
		public new object AddNew()
		{
			return null;
		}

		public bool AllowEdit
		{
			get
			{
				return true;
			}
		}

		//keep track of the modifications

		public int version = 10;
		public int randomID;
		public string name = "";
		public ModiLogList modiLogList;
		public bool memberModified = true;
		public bool memberModified_InIndependentFiles = true;

		public bool saveToNewFolder = false;
		public string newFolderToSaveTo = "";

		public CC_CollectionBase(object parent)
		{
			modiLogList = new ModiLogList(this);
			
			this.parent = parent;
		}
		#region Memory management

		/// <summary>
		/// Checks the parent's runtime type name first, then asks the parent to keep searching by
		/// calling its own Get_ParentObject through reflection. Returns null when the chain ends or
		/// a parent lacks that method. Example: with parent Y whose parent is X, a call with
		/// className "X" recurses once through Y.
		/// </summary>
		public object Get_ParentObject(string className)
		{
			if(parent == null)
				return null;
			else
			{
				Type type = this.parent.GetType();
				if(type.Name == className)
					return this.parent;
				else
				{
					if(type.GetMethod("Get_ParentObject")!=null)
						return (type.InvokeMember("Get_ParentObject",BindingFlags.InvokeMethod,null,this.parent,new object[]{className}));
					else
					{
						return null;
					}

				}
			}

		}
		public bool MemberModified
		{
			get
			{
				return this.memberModified;
			}
			// Only true goes up the chain, so clearing the flag after a save leaves the ancestors
			// marked modified; the parent is updated only when it has a member with this name.
			set
			{
				this.memberModified = value;
				if(value && this.parent != null)
				{
					Type type = this.parent.GetType();
					MemberInfo[] memInfo = type.GetMember("MemberModified");
					if (memInfo.Length > 0)
					{
						type.InvokeMember("MemberModified",BindingFlags.SetProperty,null,this.parent,new object[]{true});
					}
					
				}
			}
		}
		public bool MemberModified_InIndependentFiles
		{
			get
			{
				return this.memberModified_InIndependentFiles;
			}
			set
			{
				this.memberModified_InIndependentFiles = value;
				if(this.memberModified_InIndependentFiles)
				{
					if(this.parent != null)
					{
						Type type = this.parent.GetType();
						MemberInfo[] memInfo = type.GetMember("MemberModified_InIndependentFiles");
						if (memInfo.Length > 0)
						{
							type.InvokeMember("MemberModified_InIndependentFiles",BindingFlags.SetProperty,null,this.parent,new object[]{true});
						}
						
					}
				}
			}
		}
		/// <summary>
		/// Any exception from the invocation is swallowed, so a missing or failing member on the
		/// parent has no effect.
		/// </summary>
		public void  Do_InvokeParentMember(string name, BindingFlags bindingFlags, Binder binder, object[] args)
		{
			if(this.parent != null)
			{
				Type type = this.parent.GetType();
				try
				{
					type.InvokeMember(name,bindingFlags,binder,this.parent,args);
				}
				catch
				{
				}
			}
		}

		public bool SaveToNewFolder
		{
			get
			{
				// A local true wins; otherwise the value is read from the parent's SaveToNewFolder
				// property, whose result is cast to bool.
				if(this.saveToNewFolder)
					return this.saveToNewFolder;
				if(this.parent != null)
				{
					Type type = this.parent.GetType();
					return (bool)(type.InvokeMember("SaveToNewFolder",BindingFlags.GetProperty,null,this.parent,null));
				}
				return false;
			}
			set
			{
				// Compares against the effective value, which may come from the parent. Example:
				// parent true and local false, setting true returns early, so the local field
				// stays false and keeps following the parent.
				if(this.SaveToNewFolder == value)
					return;
				this.saveToNewFolder = value;
			}
		}
		public string NewFolderToSaveTo
		{
			get
			{
				// An empty string means no local folder is set, so the parent's value is used.
				if(this.newFolderToSaveTo != "")
					return this.newFolderToSaveTo;
				if(this.parent != null)
				{
					Type type = this.parent.GetType();
					return (string)(type.InvokeMember("NewFolderToSaveTo",BindingFlags.GetProperty,null,this.parent,null));
				}
				return "";
			}
			set
			{
				if(this.NewFolderToSaveTo == value)
					return;
				this.newFolderToSaveTo = value;
			}
		}

		#endregion

		#region Serialize/Deserialize


		public virtual void Serialize(Stream stream,IFormatter formatter)
		{
			formatter.Serialize(stream,version);
			formatter.Serialize(stream,name);
			this.modiLogList.Serialize(stream,formatter);
			this.MemberModified = false;
		
		}


		public virtual bool DeSerialize(Stream stream,IFormatter formatter)
		{
			version = (int)formatter.Deserialize(stream);
			name = (string)formatter.Deserialize(stream);
			this.modiLogList.DeSerialize(stream,formatter);
			this.MemberModified = false;
			return true;

		}

		#endregion

	}

}
