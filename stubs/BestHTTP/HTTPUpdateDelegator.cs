// Stand-in for BestHTTP.HTTPUpdateDelegator: the hidden frame-loop object that hands finished requests
// to their callbacks. A request sent in frame N is finished in the first Update after frame N (waiting,
// within the request's own timeouts, for its answer), so a run is the same every time.
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public class HTTPUpdateDelegator : MonoBehaviour
    {
        private static HTTPUpdateDelegator _driver;
        private static readonly List<(HTTPRequest request, Task work, int frame)> Pending = new List<(HTTPRequest, Task, int)>();

        internal static void Enqueue(HTTPRequest request, Task work)
        {
            if (_driver == null)
            {
                Pending.Clear();
                var go = new GameObject("[BestHTTP]");
                DontDestroyOnLoad(go);
                _driver = go.AddComponent<HTTPUpdateDelegator>();
            }
            Pending.Add((request, work, Time.frameCount));
        }

        private void Update()
        {
            if (_driver != this) return;
            var due = Pending.FindAll(p => p.frame < Time.frameCount);
            if (due.Count == 0) return;
            Pending.RemoveAll(p => p.frame < Time.frameCount);
            foreach (var item in due)
            {
                item.work.Wait();
                try { item.request.Finish(); }
                catch (System.Exception e) { EngineLoop.LogException(e); }
            }
        }
    }
}
