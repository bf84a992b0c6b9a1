// The host: does the Unity player's part and no more. It creates what the start scene holds (GameClient and
// the managers the code expects to find), runs the frame loop, and reads commands from standard input:
// show | click PATH | press PATH | type PATH TEXT | drag FROM TO | swipe X1 Y1 X2 Y2 | wait SECONDS | quit, and the editor's
// part: attach TYPE [PATH]
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

public static class UnityPlayer
{
    private const float FRAME = 1f / 30f;

    public static int Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        return Run(Console.In, Console.Out);
    }

    // runs the game until quit or the end of the input; each command's output goes to output
    public static int Run(TextReader input, TextWriter output)
    {
        StartScene.Build();
        Frames(1f);
        string sLine;
        while ((sLine = input.ReadLine()) != null)
        {
            sLine = sLine.Trim();
            if (sLine.Length == 0 || sLine.StartsWith("#"))
            {
                continue;
            }
            string[] aPart = sLine.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            switch (aPart[0])
            {
                case "quit":
                    return 0;
                case "wait":
                    Frames(float.Parse(aPart[1], System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case "show":
                    HostScreen.Show(output);
                    break;
                case "click":
                    HostScreen.Click(output, sLine.Substring(6).Trim());
                    Frames(FRAME);
                    break;
                case "press":
                    HostScreen.Press(output, sLine.Substring(6).Trim(), true);
                    Frames(FRAME);
                    HostScreen.Press(output, sLine.Substring(6).Trim(), false);
                    Frames(FRAME);
                    break;
                case "attach":
                    HostScreen.Attach(output, aPart[1], aPart.Length > 2 ? aPart[2] : "Debug Console");
                    Frames(FRAME);
                    break;
                case "drag":
                    string[] aDrag = sLine.Substring(5).Trim().Split(new char[] { ' ' }, 2);
                    HostScreen.Drag(output, aDrag[0], aDrag.Length > 1 ? aDrag[1].Trim() : "");
                    Frames(FRAME);
                    break;
                case "swipe":
                    float[] aSwipe = Array.ConvertAll(sLine.Substring(6).Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries),
                        sPart => float.Parse(sPart, System.Globalization.CultureInfo.InvariantCulture));
                    UnityEngine.Input.MouseButton(new Vector3(aSwipe[0], aSwipe[1], 0f), true);
                    Frames(FRAME);
                    UnityEngine.Input.MouseButton(new Vector3(aSwipe[2], aSwipe[3], 0f), false);
                    Frames(FRAME);
                    break;
                case "type":
                    HostScreen.Type(output, aPart[1], aPart.Length > 2 ? aPart[2] : "");
                    Frames(FRAME);
                    break;
                default:
                    output.WriteLine("unknown command: " + aPart[0]);
                    break;
            }
            output.Flush();
        }
        return 0;
    }

    // runs frames for that long (game time); the network answers in real time, so each frame also lets a moment pass
    private static void Frames(float fSeconds)
    {
        for (float t = 0f; t < fSeconds; t += FRAME)
        {
            EngineLoop.Step(FRAME);
            Thread.Sleep(10);
        }
    }
}
