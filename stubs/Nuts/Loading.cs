// Stand-in for the game library's loading queue and resource download (Nuts.ELNEVAN.Loading, Nuts.ELNEVAN.Dynamic).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Mirage.Nets.Http;
using Mirage.Sys;
using Mirage.Unity.Utils;
using Nuts.ELNEVAN.Game;
using Nuts.ELNEVAN.Loading;
using SimpleJSON;

namespace Nuts.ELNEVAN.Loading
{
    public abstract class LoadingTask
    {
        public abstract bool IsDone { get; }

        // Calls done when finished, whether or not it worked.
        public abstract void Run(Action done);
    }

    public class LoadingTasks
    {
        private readonly List<LoadingTask> tasks = new List<LoadingTask>();

        public void Add(LoadingTask task)
        {
            tasks.Add(task);
        }

        // Runs the tasks one after another, reports progress (0..1) after each, then calls onDone.
        public void Start(Action onDone, Action<float> onProgress)
        {
            List<LoadingTask> list = new List<LoadingTask>(tasks);
            void Next(int i)
            {
                if (i >= list.Count)
                {
                    onDone?.Invoke();
                    return;
                }
                list[i].Run(() =>
                {
                    onProgress?.Invoke((i + 1f) / list.Count);
                    Next(i + 1);
                });
            }
            Next(0);
        }
    }
}

namespace Nuts.ELNEVAN.Dynamic
{
    public class ResInfo
    {
        public string Name { get; }
        public string Md5 { get; }
        public string Url { get; }

        public ResInfo(JSONNode node)
        {
            Name = node["name"].Value;
            Md5 = node["md5"].Value;
            Url = GameConst.ResURL + Name;
        }
    }

    // A file of the client data folder, present when it has the listed md5.
    public class DownloadResTask : LoadingTask
    {
        private readonly ResInfo info;

        public DownloadResTask(ResInfo info)
        {
            this.info = info;
        }

        public override bool IsDone
        {
            get
            {
                string path = ClientUtils.CientDataPath(info.Name);
                return File.Exists(path) && Matches(File.ReadAllBytes(path));
            }
        }

        public override void Run(Action done)
        {
            HttpUtils.GetBytes(info.Url, bytes =>
            {
                if (bytes == null)
                {
                    Log.Error("Download failed: " + info.Url);
                }
                else if (!Matches(bytes))
                {
                    Log.Error("Downloaded file has a wrong md5: " + info.Url);
                }
                else
                {
                    string path = ClientUtils.CientDataPath(info.Name);
                    File.WriteAllBytes(path + ".tmp", bytes);
                    File.Move(path + ".tmp", path, true);
                }
                done();
            });
        }

        private bool Matches(byte[] data)
        {
            return string.IsNullOrEmpty(info.Md5) || Convert.ToHexString(MD5.HashData(data)).Equals(info.Md5, StringComparison.OrdinalIgnoreCase);
        }
    }
}
