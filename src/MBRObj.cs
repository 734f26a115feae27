using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using DevExpress.LookAndFeel;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraBars.Docking;
using System.Runtime.Serialization.Formatters.Binary;

namespace ProTitration
{
	// This class includes title, description of the object passed to it
	// and indicator of whether the member varilables of this class or object
	// has been modified and save state.
	// in this class we also defined methods to manipulate objects.
	public class MBRObj
	{
		// Parent object.
		public object parent;
		public int randomID;	// This is to assure the uniqueness of a MBRObj Instance.

		public ModiLogList modiLogList;

		// Version.
		public int version = 10;

		// Name.
		public string name = "";

		// Description.
		public string descriptions = "";

		// Activated or not.
		public bool activated = true;

		public enum enum_memberModified_DetectionDemand
		{
			Normal,
			SetToFalse,
			SetToTrue,
			NotChanged
		};

		// MBRObj is modified or not.
		public bool memberModified = true;

		// MBRObj's members which are not stored along with it are changed or not.
		// Typically, member objects inside a MBRObj instance are sadly grouped in a independent file.
		public bool memberModified_InIndependentFiles = true;

		// Save to new folder?
		public bool saveToNewFolder = false;

		// The folder it's going to save to.
		public string newFolderToSaveTo = "";

		// The linked DockPanel.
		public DockPanel linkedDockPanel = null;

		// The linked Form.
		public Form linkedForm = null;

		// Constructor of this class.
		public MBRObj(object parent)
		{
			this.parent = parent;
			modiLogList = new ModiLogList(this);
		}

		// Convert an object to float.
		public static float ConvertObjToFloat(object obj)
		{
			return (float)Convert.ToDouble(obj);
		}

		// Get_ParentObject: to recursively find the parent who typed as className.
		//   This method assume parent is de facto a MBRObj
		public object Get_ParentObject(String className)
		{
			MethodInfo theMethodInfo;

			// If parent is null, return null.
			if (parent == null) return null;			

			// See if my parent is what I nead. If it is, return parent.
			Type parentType = parent.GetType();
			// Only the short type name is compared, so a class with that name in any namespace
			// matches. The nearest matching ancestor wins.
			if (parentType.Name == className)
			{
				return parent;
			}
			else
			{
				// Try to get my parent's parent, if succeed then return it.
				theMethodInfo = parentType.GetMethod("Get_ParentObject");
				if (theMethodInfo != null)
				{
					// The walk continues through any parent that exposes a public Get_ParentObject
					// method. It ends with null at the first parent without one.
					return parentType.InvokeMember("Get_ParentObject", BindingFlags.InvokeMethod, null, parent, new object[]{className});
				}
				else
				{	// after all, return null.
					return null;
				}
			}
		}

		// Property: memberModified.
		//		If we modified any member of this class, the memberModified is automatically set to true.
		//		To judge whether a member of this MBRObj has been modified, use memberModified.
		public bool MemberModified
		{
			get
			{
				return memberModified;
			}
			set
			{
				MemberInfo[] parentMembers;

				// A SampleRun sends the value, true or false, to its parent's
				// MemberModified_InIndependentFiles instead of MemberModified. It returns early so
				// the general propagation below does not run. Errors from the parent are
				// swallowed.
				if (GetType().Name == "SampleRun")
				{
					// Set memberModified to input value.
					memberModified = value;

					// This modification will also let
					//   the owner of this instance be changed.

					if (parent != null)
					{
						Type parentType = parent.GetType();

						try
						{
							parentType.InvokeMember("MemberModified_InIndependentFiles", 
							BindingFlags.SetProperty, null,
							parent, new object[] { value });
						}
						catch
						{
						}
					}

					return;
				} // if (base.Name == 
				else if (GetType().Name == "Sequence")
				{
					// Set memberModified to input value.
					memberModified = value;

					Type parentType = parent.GetType();

					try
					{
						// A Sequence passes false upward as well as true. It then falls through,
						// so a true value is sent to the parent a second time below.
						parentType.InvokeMember("MemberModified", 
						BindingFlags.SetProperty, null,
						parent, new object[] { value });
					}
					catch
					{
					}
				} // else if (base.Name ==

				// Set memberModified to input value.
				memberModified = value;

				// Only true travels upward, and it recurses through each parent's own setter.
				// Setting false clears this object alone, so ancestors stay modified.
				if (value && parent != null)
				{
					Type parentType = parent.GetType();
					parentMembers = parentType.GetMember("MemberModified");
					if (parentMembers.Length > 0 )
					{
						// memberModified of this MBRObj has been modified,
						//   also direct(s) parent(s).
						parentType.InvokeMember("MemberModified",
							BindingFlags.SetProperty, null,
							parent, new object[] { true });
					}
				} // if (parent != null)
			}
		} // MemberModified

		// Property: memberModified_InIndependentFiles.
		//		If we modified any member of an object (exist in an independent file,
		//         for example, Sequenece), the MemberModified_InIndependentFiles is automatically set to true.
		//		To judge whether a member of this MBRObj has been modified, use memberModified and/or
		//		memberModified_InIndependentFiles.
		public bool MemberModified_InIndependentFiles
		{
			get
			{
				return memberModified_InIndependentFiles;
			}
			set
			{
				memberModified_InIndependentFiles = value;

				// memberModified_InIndependentFiles of this MBRObj has been modified.
				// So the parent will also be modified.
				if (memberModified_InIndependentFiles)
				{
					if (parent != null)
					{
						Type parentType = parent.GetType();
						MemberInfo[] parentMembers = parentType.GetMember("MemberModified_InIndependentFiles");
						if (parentMembers.Length > 0)
						{
							parentType.InvokeMember("MemberModified_InIndependentFiles", 
								BindingFlags.SetProperty, null,
								parent, new object[] { true});
						}
					}
				}
			}
		} // MemberModified_InIndependentFiles

		// Invoke parent member.
		public void Do_InvokeParentMember(string name, 
			BindingFlags bindingFlags, Binder binder, object[] args)
		{
			if (parent != null)
			{
				Type parentType = parent.GetType();

				try
				{
					parentType.InvokeMember(
						name, 
						bindingFlags, binder,
						parent, args );
				}
				catch
				{}
			}
		}

		// Property: saveToNewFolder.
		public bool SaveToNewFolder
		{
			get
			{
				// A local true wins. Otherwise the value comes from the parent, and any failure
				// reading it counts as false.
				if (saveToNewFolder) return saveToNewFolder;

				bool tmpValue; 

				if (parent != null)
				{
					Type parentType = parent.GetType();
					try
					{
						tmpValue = (bool) parentType.InvokeMember("SaveToNewFolder", 
							BindingFlags.GetProperty | BindingFlags.IgnoreReturn, 
							null, parent, null);
					}
					catch 
					{
						tmpValue = false;
					}
				} // if (parent != null)
				else
				{
					return false;
				}
				
				return tmpValue;
			}
			set
			{
				// Compares against the effective value, so a value equal to the one inherited from
				// the parent is not stored locally.
				if (SaveToNewFolder == value) return;

				saveToNewFolder = value;
			}
		} // SaveToNewFolder

		// Property: newFolderToSaveTo.
		public string NewFolderToSaveTo
		{
			get
			{
				// An empty string means the value is inherited from the parent.
				if (newFolderToSaveTo != "") return newFolderToSaveTo;

				string tmpValue; 

				if (parent != null)
				{
					Type parentType = parent.GetType();
					try
					{
						tmpValue = (string) parentType.InvokeMember("NewFolderToSaveTo", 
							BindingFlags.GetProperty, 
							null, parent, null);
					}
					catch
					{
						tmpValue = "";
					}
				} // if (parent != null)
				else
				{
					return "";
				}

				return tmpValue;
			}
			set
			{
				if (NewFolderToSaveTo == value) return;

				newFolderToSaveTo = value;
			}
		} // NewFolerToSaveTo

		// Property: LinkedDockPanel.
		public DockPanel LinkedDockPanel
		{
			get
			{
				return linkedDockPanel;
			}
			set
			{
				if (LinkedDockPanel == value) return;

				linkedDockPanel = value;
			}
		} // LinkedDockPanel

		// Property: LinkedForm.
		public Form LinkedForm
		{
			get
			{
				return linkedForm;
			}
			set
			{
				if (LinkedForm == value) return;

				linkedForm = value;
			}
		} // LinkedForm

		// Virtual Method: Serialize and Deserialize.
		//		Serialize and deSerialize class member varible version, name, descriptions
		//      to and from a binary file which is idenfied by its formatter.
		public virtual void Serialize(Stream stream, IFormatter formatter)
		{
			// This order is the file layout. Overrides call base first and then append their own
			// fields, and DeSerialize must read in exactly this order.
			formatter.Serialize(stream, version);
			formatter.Serialize(stream, name);
			formatter.Serialize(stream, descriptions);

			modiLogList.Serialize(stream, formatter);

			// Saving clears the flag for this object only; false does not reach the parent.
			MemberModified = false;
		} // Serialize

		public virtual bool DeSerialize(Stream stream, IFormatter formatter)
		{
			// The stored version replaces the current one without being compared.
			version = (int) formatter.Deserialize(stream);
			name = (string) formatter.Deserialize(stream);
			descriptions = (string) formatter.Deserialize(stream);

			modiLogList.DeSerialize(stream, formatter);

			MemberModified = false;

			return true;
		} // DeSerialize

		// Turn a specific bit range of paramInt to a value. IT'S ASSUMED THAT THE BIT RANGE IS POSITIVE ALWAYS.
		public static int GetBitRangeToValue(int paramInt, int beginBitIdx, int endBitIdx)
		{
			int bitmap = 1;
			int result = 0;
			
			// Example: paramInt 44 (binary 101100) with bits 2 to 4 gives 3. If endBitIdx is below
			// beginBitIdx, the result is 0.
			for (int bitIdx=beginBitIdx; bitIdx<=endBitIdx; bitIdx++)
			{
				int temp = bitmap << bitIdx;
				if ((paramInt & temp) == temp)
				{
					result += (bitmap << (bitIdx - beginBitIdx));
				}
			}

			return result;
		} // GetBitRangeToValue
	} // class MBRObj
} // namespace ProTitration
