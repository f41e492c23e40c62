using System.Collections.Generic;
using System.Linq;

using ABB.Robotics.RobotStudio.Stations;

namespace ValleTia.ElementCommands
{
	/// <summary>
	/// Checks a selection of targets that move instructions are to be made for: valid when it holds
	/// only targets, or only joint targets, of one task.
	/// </summary>
	public class TargetsChecker
	{
		public TargetsChecker(IEnumerable<object> selection)
		{
			object[] objects = selection.ToArray();
			// Cartesian targets are compared through their RobTarget declarations, so both kinds
			// are checked by the same Parent, Local and ModuleName rules.
			List<RsDataDeclaration> datas = objects.OfType<RsTarget>().Select(t => (RsDataDeclaration)t.RobTarget).ToList();
			if (datas.Count == 0)
			{
				datas = objects.OfType<RsJointTarget>().Cast<RsDataDeclaration>().ToList();
			}
			// A selection with mixed kinds or with non-targets leaves TargetsValid false and Task
			// and LocalModuleName null.
			if (datas.Count == 0 || datas.Count != objects.Length)
			{
				return;
			}

			Task = datas[0].Parent as RsTask;
			TargetsValid = Task != null && datas.All(d => d.Parent == Task);
			// This is evaluated whether or not TargetsValid holds.
			if (datas.All(d => d.Local && d.ModuleName == datas[0].ModuleName))
			{
				LocalModuleName = datas[0].ModuleName;
			}
		}

		/// <summary>
		/// True when the selection holds only targets, or only joint targets, of one task.
		/// </summary>
		public bool TargetsValid { get; }

		/// <summary>
		/// The task of the targets.
		/// </summary>
		public RsTask Task { get; }

		/// <summary>
		/// The module of the targets when they are all local to it; else null.
		/// </summary>
		public string LocalModuleName { get; }
	}
}
