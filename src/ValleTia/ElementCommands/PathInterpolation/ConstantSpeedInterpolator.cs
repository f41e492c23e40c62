/*
 * Spreads an external axis value linearly across a range of move instructions in a path procedure,
 * so that it changes at a constant rate over estimated travel time. Interpolate picks the two end
 * move instructions and keeps their values for axis eax. It then rewrites each move strictly
 * between them, using TimeForSegment, which divides SegmentDistance by the move's speed;
 * SegmentDistance reads positions through GetFinalFrame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using RobotStudio.API.Internal;

namespace ValleTia.ElementCommands.PathInterpolation
{
  public class ConstantSpeedInterpolator
  {
    public void Interpolate(RsPathProcedure pathproc, int eax, RsInstruction firstInstruction, RsInstruction lastInstruction)
    {
      if (firstInstruction == null)
      {
        firstInstruction = pathproc.Instructions[0];
      }
      if (lastInstruction == null)
      {
        lastInstruction = pathproc.Instructions.Last();
      }
      // Null bounds default to the whole procedure, and each bound then moves inward to the
      // nearest move instruction: forward from the first, backward from the last. First throws if
      // no move instruction is found.
      RsMoveInstruction first = pathproc.Instructions.SkipWhile(i => i != firstInstruction).OfType<RsMoveInstruction>().First();
      RsMoveInstruction last = pathproc.Instructions.Reverse().SkipWhile(i => i != lastInstruction).OfType<RsMoveInstruction>().First();
      List<RsMoveInstruction> instrList = pathproc.Instructions.OfType<RsMoveInstruction>().ToList();
      int start = instrList.IndexOf(first);
      int end = instrList.IndexOf(last);
      double firstEax = first.GetEax(eax);
      double lastEax = last.GetEax(eax);
      List<double> distList = new List<double>();
      // Holds cumulative time from the first move, indexed relative to start; entry 0 is the first
      // move itself.
      distList.Add(0);
      for (int x = start + 1; x <= end; x++)
      {
        RsMoveInstruction instrPrev = instrList[x - 1];
        RsMoveInstruction instrNext = instrList[x];
        distList.Add(distList.Last() + TimeForSegment(instrPrev, instrNext));
      }

      for (int x = start + 1; x < end; x++)
      {
        double distSpan = distList.Last();
        // Example: cumulative times 0, 2 and 6 with end values 0 and 100 give the middle move 100
        // * 2 / 6 ≈ 33.3, while the end moves keep their own values.
        double newEax = firstEax + (lastEax - firstEax) * distList[x - start] / distSpan;
        if (instrList[x].ToRobTarget() != null)
        {
          instrList[x].SetEax(eax, newEax);
        }
        else
        {
          Logger.AddMessage(new LogMessage(string.Format(ElementCommands.JOINTTARGETS_NOT_SUPPORTED, instrList[x].DisplayName), LogMessageSeverity.Warning));
        }
      }
    }
    double TimeForSegment(RsMoveInstruction prevInstr, RsMoveInstruction instr)
    {
      double dist = SegmentDistance(prevInstr, instr);
      return dist / instr.GetSpeed(true);
    }
    double SegmentDistance(RsMoveInstruction prevInstr, RsMoveInstruction instr)
    {
      Matrix4 prevWpMat = GetFinalFrame(prevInstr);
      Matrix4 wpMat = GetFinalFrame(instr);
      // A circular move's length is approximated by the two straight legs through its circle
      // point.
      RsRobTarget circInter = instr.CirRobTarget();
      if (circInter != null)
      {
        Matrix4 mat = circInter.Frame.GlobalMatrix;
        return (prevWpMat.Translation - mat.Translation).Length() + (wpMat.Translation - mat.Translation).Length();
      }
      return (prevWpMat.Translation - wpMat.Translation).Length();
    }
    Matrix4 GetFinalFrame(RsMoveInstruction instr)
    {
      RsRobTarget target = instr.ToRobTarget();
      if (target != null)
      {
        return target.Frame.GlobalMatrix;
      }
      RsJointTarget jointTarget = instr.JointTarget();
      IGfxObject igfx = jointTarget;
      return igfx.Gfx.GlobalMatrix;
    }
  }
}
