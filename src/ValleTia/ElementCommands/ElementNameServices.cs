/*
 * Builds unique names for targets and path procedures in a RobotStudio task by splitting a
 * requested name into a base and a trailing number, then counting up in steps until no clash
 * remains. GetUniqueObjectName drives this: it finds the highest number already used for the base,
 * picks a candidate, and loops on CheckIfObjectNameExist. A nested helper can cache, per base, the
 * next number to try, and per type, the names already seen. Calling SetUseNamingHelper(true)
 * empties that cache, so the first calls after it scan the task and fill it, and later calls read
 * from it.
 */
using System;
using ValleTia.StationLogic;
using ABB.Robotics.RobotStudio.Stations;

namespace ValleTia.ElementCommands
{
	public class ElementNameServices
	{
		#region Logic for finding under valid path and target (name) if not specified

		/// <summary>
		/// Cache shared by all calls; it is filled even while m_UseNamingHelper is false, but only
		/// read when it is true.
		/// </summary>
		private ElementCommandServices_NamingHelper m_MyNamingHelper;
		private bool m_UseNamingHelper;
		/// <summary>
		/// Gap between generated numbers, e.g. 10, 20, 30.
		/// </summary>
		private int m_StepRate = 10;

		public ElementNameServices()
		{
			m_MyNamingHelper = new ElementCommandServices_NamingHelper();
			m_UseNamingHelper = false;
		}
		public void SetUseNamingHelper(bool mode)
		{
			m_UseNamingHelper = mode;
			if (mode == true)
			{
				m_MyNamingHelper.ClearAll();
			}
		}

		private string SetPathName( string pathName, RsTask task)
		{
			// The return value is dropped, so an invalid RAPID name is still returned as altered.
			this.GetUniqueObjectName(typeof(RsPathProcedure), task, ref pathName);

			return pathName;
		}
		const char SEPARATOR = '_';
	
		private bool GetUniqueObjectName( Type type, RsTask task, ref string objectName )
		{
			// Other types return true with objectName untouched.
			if(type != typeof(RsTarget) && type != typeof(RsPathProcedure))
				return true;

			Station activeStation = Station.ActiveStation;
			if( activeStation == null)
				return true;

			if(task == null)
				task = activeStation.ActiveTask;
			if(task == null)
				return true;

			string nameWithoutNumber = string.Empty;

			// A name without trailing digits gives number 0 and a base that ends in the separator.
			int number = SplitObjectNameIntoNameAndNumber(type, objectName, out nameWithoutNumber );

			string loopString = string.Empty;
			int loopNumber;
			int biggestNumber = 0;
			
			// With a cached base, the cached value replaces any number the caller typed. The cache
			// stores highest plus step, so this number is never 0 and the scan below is skipped.
			if(m_UseNamingHelper == true && m_MyNamingHelper.IsNumberTableValid(nameWithoutNumber) == true)
			{
				biggestNumber = m_MyNamingHelper.GetHighestNumberForBasename(nameWithoutNumber);
				number = biggestNumber;
			}
			else
			{
				// looking for highest number in targets
				if(type == typeof(RsTarget))
				{
					foreach(RsTarget t in task.Targets)
					{
						// Example: existing Target_10 and Target_20 with the base Target_ give
						// biggestNumber 20, so 30 is cached.
						loopNumber = SplitObjectNameIntoNameAndNumber(type, t.Name, out loopString );
						if(nameWithoutNumber == loopString && biggestNumber < loopNumber)
						{
							biggestNumber = loopNumber;
						}
					}

					m_MyNamingHelper.AddNumberForBasename(nameWithoutNumber, biggestNumber + m_StepRate);
				}

				// looking for highest number in procedures
				if(type == typeof(RsPathProcedure))
				{
					foreach(RsPathProcedure p in task.PathProcedures)
					{
						loopNumber = SplitObjectNameIntoNameAndNumber(type, p.Name, out loopString );
						if(nameWithoutNumber == loopString && biggestNumber < loopNumber)
						{
							biggestNumber = loopNumber;
						}
					}

					m_MyNamingHelper.AddNumberForBasename(nameWithoutNumber, biggestNumber + m_StepRate);
				}
			}
			// if there is no number, continue after the biggest number found
			if(number == 0)
			{
				number = biggestNumber + m_StepRate;
				objectName = nameWithoutNumber + number.ToString();
			}
			else
			{
				// Dont add any more, even if user typed in a number
				objectName = nameWithoutNumber + number.ToString();
			}

			if( RsTask.IsValidRapidName(objectName) == false)
			{
				// objectName has already been rewritten when false is returned.
				return false;
			}

			bool isDuplicate = CheckIfObjectNameExist(type, task, objectName);
			while(isDuplicate)
			{
				// Candidates at or above the highest known number jump by the step. Lower numbers
				// the user typed move up by one, so Target_5 tries Target_6 next.
				if(number >= biggestNumber)
				{
					number += m_StepRate;
				}
				else
				{
					number++;
				}
				objectName = nameWithoutNumber + number.ToString();
				isDuplicate = CheckIfObjectNameExist(type, task, objectName);
			}
			// Records the number after the accepted one, so the next request for this base starts
			// there.
			m_MyNamingHelper.AddNumberForBasename(nameWithoutNumber, number + m_StepRate);
			return true;
		}
	
		// find the name and numeric part of the object name
		// target20 -> target + 20
		// Target5 -> Target + 5
		private int SplitObjectNameIntoNameAndNumber(Type type, string objectName, out string name )
		{
			int number = 0;
			name = string.Empty;

			// must contain at least one character
			int len = objectName.Length;
			if(len > 0)
			{
				// look on last character
				int index = len - 1;
				char ch = objectName[index];
				int factor = 1;
				int mul = 1;

				// row of number
				while(index >= 0 && ch >= '0' && ch <= '9' )
				{
					number += mul * (ch - '0');
					mul = (int)System.Math.Pow(10, factor);
					factor++;
					index--;
					if(index >= 0)
					{
						ch = objectName[index];
					}
				}
				// if found number, then use name without number
				if(index >= 0)
				{
					name = objectName.Substring(0, index+1);
					if(name[name.Length-1] != SEPARATOR)
					{
						name = name + SEPARATOR.ToString();
					}
				}
				else
				{
					// if possible, always add a 'name base' to avoid getting target345 as default.
					name = NamingManager.GetDefaultNameForType(type);
					name = name + SEPARATOR.ToString();
				}
			}
			else
			{
				// if possible, always add a 'name base' to avoid getting target345 as default.
				name = NamingManager.GetDefaultNameForType(type);
				name = name + SEPARATOR.ToString();
			}
			return number;
		}

		/// <summary>
		/// Returns true when the name is taken. In the cached path, a unique name is added to the
		/// cache at once, which reserves it for later calls.
		/// </summary>
		private bool CheckIfObjectNameExist(Type type, RsTask task, string objectName)
		{
			// Types other than target and path procedure stay marked as duplicates.
			bool isDuplicate = true;
			if(m_UseNamingHelper == true && m_MyNamingHelper.IsValidForType(type) == true)
			{
				bool isUnique = m_MyNamingHelper.CheckIfNameIsUnique(type, objectName);
				if(isUnique == true)
				{
					m_MyNamingHelper.AddName(type, objectName);
				}
				if(isUnique == true)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else
			{
				// look for object with same name
				if(type == typeof(RsTarget) || type == typeof(RsPathProcedure))
				{
					// With no active station or task, the name counts as free.
					isDuplicate = false;

					Station activeStation = Station.ActiveStation;
					if(activeStation != null)
					{
						// the task the name is for
						if(task != null)
						{
							// check Target
							if(type == typeof(RsTarget))
							{
								foreach(RsTarget t in task.Targets)
								{
									// Each existing name goes into the cache, so IsValidForType
									// holds for this type from now on.
									m_MyNamingHelper.AddName(type, t.Name); // Adding new targetName
									if(t.Name == objectName)
									{
										isDuplicate = true;
									}
								}
								// A name that clashes with other RAPID names in the task scope is
								// treated as taken, even when no target has that name.
								if(task.IsValidRapidNameInTaskScope(objectName) == false)
								{
									isDuplicate = true;
								}
							}

							// check PathProcedure
							if(type == typeof(RsPathProcedure))
							{
								foreach(RsPathProcedure p in task.PathProcedures)
								{
									m_MyNamingHelper.AddName(type, p.Name);
									if(p.Name == objectName)
									{
										isDuplicate = true;
									}
								}
								if(task.IsValidRapidNameInTaskScope(objectName) == false)
								{
									isDuplicate = true;
								}
							}
						}
					}
				}
			}
			return isDuplicate;
		}

		/// <summary>
		/// When setDefault is true, the uniqueness step runs a second time on the result of the
		/// first.
		/// </summary>
		public string UpdatePathName(string pathName, bool setDefault, RsTask task)
		{
			this.GetUniqueObjectName(typeof(RsPathProcedure), task, ref pathName);

			if( setDefault == true)
			{
				pathName = SetPathName(pathName, task);
			}

			return pathName;
		}

		public string UpdateTargetName(string targetName)
		{
			this.GetUniqueObjectName(typeof(RsTarget), null, ref targetName);
			
			return targetName;
		}

		/// <summary>
		/// validTargetName is true only when a station and an active task exist,
		/// GetUniqueObjectName succeeds, and the final name is valid in the task scope.
		/// </summary>
		public string UpdateTargetName(string targetName, out bool validTargetName)
		{
			validTargetName = false;

			Station activeStation = Station.ActiveStation;
			if(activeStation != null)
			{
				RsTask task = activeStation.ActiveTask;
				if(task != null)
				{
					// Passing null makes GetUniqueObjectName use the same active task that is
					// checked here.
					if(this.GetUniqueObjectName(typeof(RsTarget), null, ref targetName) == false)
					{
						return targetName;
					}
					// Not so elegant but works for now
					if( task.IsValidRapidNameInTaskScope(targetName) == true)
					{
						validTargetName = true;
					}
				}
			}
			return targetName;
		}
		#endregion // Logic for finding under valid path and target (name) if not specified

		// use this to update numbers to match highest used number for each basename
		class ElementCommandServices_NamingHelper
		{
			// a table holding a number for each basename
			private System.Collections.Hashtable m_TableOfNamesToNumber;
			// a table holding a table for each type
			private System.Collections.Hashtable m_TableOfTypeTables;

			public ElementCommandServices_NamingHelper()
			{
				m_TableOfNamesToNumber = new System.Collections.Hashtable();
				m_TableOfTypeTables = new System.Collections.Hashtable();
			}

			/// <summary>
			/// The cast assumes an entry exists, so callers check IsNumberTableValid first. The
			/// stored value is the next number to try, not the highest one used.
			/// </summary>
			public int GetHighestNumberForBasename(string basename)
			{
				int number = (int)m_TableOfNamesToNumber[basename];
				return number;
			}

			public void AddNumberForBasename(string basename, int number)
			{
				m_TableOfNamesToNumber[basename] = number;
			}

			/// <summary>
			/// Each type maps to its own table of names, so a target and a path procedure may share
			/// a name.
			/// </summary>
			public void AddName(Type type, string name)
			{
				// if no table for this type, make one
				if( m_TableOfTypeTables[type] == null)
				{
					m_TableOfTypeTables[type] = new System.Collections.Hashtable();
				}

				// add name
				((System.Collections.Hashtable)m_TableOfTypeTables[type] )[name] = name;
			}

			public bool CheckIfNameIsUnique(Type type, string name)
			{
				if(m_TableOfTypeTables[type] == null)
				{
					return true;
				}
				else if(((System.Collections.Hashtable)m_TableOfTypeTables[type] )[name] == null)
				{
					return true;
				}
				else
				{
					return false;
				}
			}

			/// <summary>
			/// Replaces both tables instead of emptying them.
			/// </summary>
			public void ClearAll()
			{
				m_TableOfNamesToNumber		= new System.Collections.Hashtable();
				m_TableOfTypeTables			= new System.Collections.Hashtable();
			}

			public bool IsValidForType(Type type)
			{
				return (m_TableOfTypeTables[type] != null);
			}

			public bool IsNumberTableValid(string name)
			{
				return (m_TableOfNamesToNumber[name] != null);
			}
		}
	}
}
