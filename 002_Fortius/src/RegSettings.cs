/*
 * Stores settings as named values in HKEY_LOCAL_MACHINE, under a fixed base path plus the sub-key
 * given to the constructor. The typed Save and Load overloads handle single values. The
 * parameterless Save and Load walk the public fields of the runtime type by reflection, so a
 * derived class persists its public fields just by declaring them. Booleans are stored as the
 * integers 1 and 0 and read back as nonzero or zero.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Win32;

namespace Fortius
{
	public class RegSettings
	{
		private static string RegName = @"Software\Brarelio\Fortius\";
		private string SubReg = null;

		public RegSettings(string SubReg_p)
		{
			SubReg = SubReg_p;
		}

		public bool Save(string VarName, bool VarValue)
		{
			// true is written as 1 and false as 0, so the value is stored as an integer that
			// Load(string, ref int) can read back.
			return Save( VarName, (VarValue?1:0) );
		}

		public bool Save(string VarName, object VarValue)
		{
			try
			{
				// CreateSubKey opens the key or creates it. Any failure, such as no write access
				// to the machine hive, is traced and reported as false rather than thrown.
				RegistryKey RegKey = Registry.LocalMachine.CreateSubKey( RegName+SubReg );
				RegKey.SetValue(VarName, VarValue);
				return true;
			}
			catch (Exception ExceptionVar)
			{
				Trace.WriteLine( ExceptionVar );
				Trace.Flush();
				return false;
			}
		}

		public bool Load(string VarName, ref bool VarValue)
		{
			int lVarValue=0;
			
			if (Load(VarName, ref lVarValue ))
			{
				// Any nonzero stored value reads as true.
				VarValue = (lVarValue==0?false:true);
				return true;
			}

			return false;
		}

		public bool Load(string VarName, ref int VarValue)
		{
			try
			{
				RegistryKey RegKey = Registry.LocalMachine.OpenSubKey( RegName+SubReg );
				object objVariable = (RegKey==null ? null : RegKey.GetValue(VarName));
				// A missing key, a missing value or a value of another type returns false and
				// leaves VarValue unchanged. Only exceptions from the registry calls are rethrown.
				if (objVariable!=null && objVariable.GetType() == typeof(int))
				{
					VarValue = (int)objVariable;
					return true;
				}
				return false;
			}
			catch (System.Exception ExceptionVar)
			{
				Trace.WriteLine( ExceptionVar );
				Trace.Flush();
				throw ExceptionVar;
			}
		}

		public bool Load(string VarName, ref string VarValue)
		{
			try
			{
				RegistryKey RegKey = Registry.LocalMachine.OpenSubKey( RegName+SubReg );
				object objVariable = (RegKey==null ? null : RegKey.GetValue(VarName));
				if (objVariable!=null && objVariable.GetType() == typeof(string))
				{
					VarValue = (string)objVariable;
					return true;
				}
				// Unlike the int overload, a missing string value throws. The parameterless Load
				// therefore throws, rather than returning false, when a string field has no stored
				// value.
				throw new System.Exception ("reg key "+VarName+" not found");
			}
			catch (System.Exception ExceptionVar)
			{
				Trace.Write( ExceptionVar );
				Trace.Flush();
				throw ExceptionVar;
			}
		}


	
		public bool Save()
		{
			bool Result = true;

			FieldInfo[] Fields;
			System.Type type = this.GetType();
			Fields = type.GetFields();
	
			foreach(FieldInfo info in Fields)
			{
				if (info.Name != "SubReg")
				{
					if (info.FieldType==typeof(bool))
					{
						Result &= this.Save(info.Name, (bool)info.GetValue(this));
					}
					else
					{
						// Other types go through Save(string, object), and the registry picks the
						// value kind from the runtime type.
						Result &= this.Save(info.Name, info.GetValue(this));
					}
				}
			}
			return Result;
		}

		public bool Load()
		{
			bool Result = true;

			FieldInfo[] Fields;
			System.Type type = this.GetType();
			Fields = type.GetFields();
	
			Boolean BVar;
			Int32 IVar;
			String SVar;

			// Each field's current value is passed by ref, so a field with no stored value keeps
			// its default. Because &= does not stop, every field is still tried, and the result is
			// false if any one failed.
			foreach(FieldInfo info in Fields)
			{
				if (info.Name != "SubReg")
				{
					if (info.FieldType==typeof(bool))
					{
						BVar = (bool)info.GetValue(this);
						Result &= this.Load(info.Name, ref BVar);
						info.SetValue(this, BVar);
					}
					else
					if (info.FieldType==typeof(int))
					{
						IVar = (int)info.GetValue(this);
						Result &= this.Load(info.Name, ref IVar);
						info.SetValue(this, IVar);
					}
					else
					if (info.FieldType==typeof(string))
					{
						SVar = (string)info.GetValue(this);
						Result &= this.Load(info.Name, ref SVar);
						info.SetValue(this, SVar);
					}
					else
					{
						// Only bool, int and string fields can be loaded; any other public field
						// fails this assertion.
						Trace.Assert(false, "Unsupported type");
					}
				}
			}
			return Result;
		}




	}
}
