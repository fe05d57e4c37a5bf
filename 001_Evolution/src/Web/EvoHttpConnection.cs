/*
 * Queues HTTP requests and runs them with Unity WWW coroutines. InternalUpdate starts one queued
 * request every 0.2 seconds while fewer than MaxOpenConnections are open. Consume sends that
 * request as a GET or a form POST and passes the response text to its callback, while
 * TimeoutRequest watches the same attempt. A timed-out or empty attempt is counted and requeued; a
 * request past MaxAttempts either shuts the connection down or is dropped with an error.
 * openConnections and each request's State and Attempts are shared by all three coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evolution.EVODebug;
using Newtonsoft.Json;
using UnityEngine;

namespace Evolution.Web
{
    public class EvoHttpConnection : MonoBehaviour
    {
        private readonly string serviceUrl;

        public event Action ConnectionLost
        {
            add { _connectionLost += value; }
            remove { _connectionLost -= value; }
        }

        public event Action WrongUserData
        {
            add { _wrongUserData += value; }
            remove { _wrongUserData -= value; }
        }

        public event Action TryingToReconnect
        {
            add { _tryingToReconnect += value; }
            remove { _tryingToReconnect -= value; }
        }

        public event Action Resumed
        {
            add { _resume += value; }
            remove { _resume -= value; }
        }

        private Action _connectionLost;
        private Action _wrongUserData;
        private Action _resume;

        private Action _tryingToReconnect;
        public bool VerboseOutput = true;
        /// <summary>
        /// Awake replaces these two defaults, and any inspector values, with 30 and 5.
        /// </summary>
        public int MaxAttempts = 1115;
        public int MaxOpenConnections = 10;
        public float TimeOutUpdateTime = 0.1f;
        /// <summary>
        /// Seconds an attempt may run; TimeoutRequest checks it every TimeOutUpdateTime seconds.
        /// </summary>
        public float Timeout = 3.0f;

        /// <summary>
        /// Raised when Consume starts an attempt and lowered once per attempt: by TimeoutRequest on
        /// a timeout, or by Consume otherwise.
        /// </summary>
        public int openConnections;
        private Queue<EvoHttpRequest> requestQueue;

        /// <summary>
        /// Needs Awake to have run, because the queue is created there. Consume sends a request as
        /// a POST because of its type, not because of which method queued it.
        /// </summary>
        public void Post(EvoHttpPostRequest evoHttpPostRequest)
        {
            requestQueue.Enqueue(evoHttpPostRequest);
        }

        public int PendingRequestCount
        {
            get
            {

                // The queue is null until Awake or InternalUpdate creates it.
                if (requestQueue == null)
                    return 0;
                return requestQueue.Count;
            }
        }

        public EvoHttpConnection(string serviceUrl)
        {
            this.serviceUrl = serviceUrl;
        }

        private void Awake()
        {
            MaxOpenConnections = 5;
            MaxAttempts = 30;
            requestQueue = new Queue<EvoHttpRequest>();
            StartCoroutine(InternalUpdate());
        }
        
        public void Get(EvoHttpRequest request)
        {
            // add request to queue
            requestQueue.Enqueue(request);
        }

        /// <summary>
        /// Polls rather than waiting once, so it can stop early. With Timeout 3.0 and a 0.1-second
        /// step, it waits about 30 times and leaves as soon as Consume marks the request Returned.
        /// </summary>
        public IEnumerator TimeoutRequest(EvoHttpRequest request, WWW www)
        {
            var t0 = 0.0f;
            while (t0 < Timeout && request.State == EvoHttpRequest.RequestState.Processing)
            {
                t0 += TimeOutUpdateTime;
                yield return new WaitForSeconds(TimeOutUpdateTime);
            }

            // The attempt is counted before requeueing, so Consume ignores a response that arrives
            // late.
            if (request.State == EvoHttpRequest.RequestState.Processing)
            {
                request.State = EvoHttpRequest.RequestState.TimedOut;
                www.Dispose();
                openConnections--;
                if (request.HaltOnError)
                {
                    OnTryReconnect();
                }
                request.Attempts++;
                request.State = EvoHttpRequest.RequestState.InQueue;
                requestQueue.Enqueue(request);
            }
        }
        
        private IEnumerator Consume(EvoHttpRequest request)
        {
            WWW www;
            var postRequest = request as EvoHttpPostRequest;
            if (postRequest != null)
            {
                // send the request as a post payload
                var form = new WWWForm();
                // A null Payload throws here; each entry becomes one form field.
                foreach (var kvp in postRequest.Payload)
                {
                    Debug.Log("Adding Field: " + kvp.Key);
                    form.AddField(kvp.Key, kvp.Value);
                }
                // POST requests get "/" appended to their Url; GET requests use Url as given.
                www = new WWW(postRequest.Url + "/", form);
            }
            else
            {
                www = new WWW(request.Url);
            }
            openConnections++;
            request.State = EvoHttpRequest.RequestState.Processing;
            // This snapshot is compared after the response to tell whether TimeoutRequest already
            // handled this attempt.
            var attempts = request.Attempts;
            StartCoroutine(TimeoutRequest(request, www));

            yield return www;
            // A timed-out attempt was counted, disposed and requeued by TimeoutRequest.
            if (request.Attempts != attempts)
                yield break;
            UnityEngine.Debug.Log(www.text);
            // Decremented here only when no timeout occurred. For a timed-out attempt,
            // TimeoutRequest already decremented it and Consume exited above.
            openConnections--;

            if (request.State != EvoHttpRequest.RequestState.TimedOut)
            {
                request.State = EvoHttpRequest.RequestState.Returned;
                bool isEmpty;
                try
                {
                    // Any exception while reading the text counts as an empty reply.
                    isEmpty = string.IsNullOrEmpty(www.text.Trim());
                }
                catch (Exception e)
                {
                    IHDebug.Logger.Debug(e);
                    isEmpty = true;
                }
                if (isEmpty)
                {
                    // failed return request to queue
                    request.Attempts++;
                    if (request.HaltOnError)
                    {
                        Debug.Log("Firing tryingtoreconnect for request: " + request);
                        OnTryReconnect();
                    }
                    request.State = EvoHttpRequest.RequestState.InQueue;
                    requestQueue.Enqueue(request);
                }
                else
                {
                    
                    if (VerboseOutput)
                        IHDebug.Logger.Debug("Finished Consume Webservice: " + request + www.text);

                   
                    //Everything was ok
                    var statusCode = GetErrorCode(www.text);

                    // An expired session clears the whole queue and raises ConnectionLost. The
                    // callback still gets the raw text and must handle it.
                    if (statusCode == StatusCode.PlayerNotLoggedInOrTimeout)
                    {
                        Debug.LogWarning("Hallo Alex. Deine Session ist abgelaufen... ");
                        OnConnectionLost();

                        if (request.CallBackAction != null)
                            request.CallBackAction(www.text); //needed to close spinner :) Calback must handle the issue on his own
                    }
                    else if (statusCode == StatusCode.PlayerNotFound)
                    {
                        // An unknown player raises WrongUserData but keeps the queue.
                        if (_wrongUserData != null)
                        {
                            _wrongUserData();
                        }
                        if (request.CallBackAction != null)
                            request.CallBackAction(www.text); //needed to close spinner :) Calback must handle the issue on his own
                    }
                    else
                    {
                        // Every other status code, success or not, goes to the callback unchanged.
                        if (request.CallBackAction != null)
                            request.CallBackAction(www.text);
                    }
                }
            }
        }

        void OnTryReconnect()
        {
            if (_tryingToReconnect != null) _tryingToReconnect();
        }

        void OnResume()
        {
            if (_resume != null) _resume();
        }
        /// <summary>
        /// Drops every queued request, not only the failing one. Attempts already running continue
        /// and may still call their callbacks.
        /// </summary>
        void OnConnectionLost()
        {
            requestQueue.Clear();
            if (_connectionLost != null) _connectionLost();
        }

        /// <summary>
        /// Text that is not JSON, such as an error page, and a null result, such as from "null",
        /// count as an expired session.
        /// </summary>
        private StatusCode GetErrorCode(string json)
        {
            WSResponse wsResponse;
            try
            {
                wsResponse = JsonConvert.DeserializeObject<WSResponse>(json);
            }
            catch (JsonException)
            {
                wsResponse = null;
            }
            if (wsResponse != null)
            {
                return wsResponse.code;
            }
            return StatusCode.PlayerNotLoggedInOrTimeout;
        }

        /// <summary>
        /// Runs for the component's lifetime and starts at most one request per 0.2-second tick. So
        /// 10 queued requests need about 2 seconds to start.
        /// </summary>
        private IEnumerator InternalUpdate()
        {
            if (requestQueue == null)
                requestQueue = new Queue<EvoHttpRequest>();

            while (true)
            {
                if (requestQueue.Count > 0 && openConnections < MaxOpenConnections)
                {
                    var request = requestQueue.Dequeue();
                    // Attempts counts failures, so with MaxAttempts 30 a request runs at most 31
                    // times. After the 31st failure Attempts is 31, and the request is dropped
                    // here.
                    if (request.Attempts > MaxAttempts)
                    {
                        if (request.HaltOnError)
                        {
                            UnityEngine.Debug.LogWarning("Maximum number of attempts was exceeded... shutting DOWN ALEX");
                            OnConnectionLost();

                        }
                        else
                        {
                            UnityEngine.Debug.LogError("Failed to fullfill request: " + request);
                        }
                    }
                    else
                    {
                        // Started by method name, which Unity resolves on this component.
                        StartCoroutine("Consume", request);
                    }
                }
                else if (requestQueue.Count <= 0 && openConnections <= 0)
                {
                    // Raised on every tick while the queue is empty and no attempt is open, not
                    // only once after recovering.
                    OnResume();
                }

                yield return new WaitForSeconds(0.2f);
            }
        }
    }

    /// <summary>
    /// Sent as a form POST; each Payload entry becomes one field.
    /// </summary>
    public class EvoHttpPostRequest : EvoHttpRequest
    {
        public Dictionary<string, string> Payload;
    }

    public class EvoHttpRequest
    {
        /// <summary>
        /// A new request stays Undefined until Consume marks it Processing. InQueue is set only
        /// when a failed attempt is requeued.
        /// </summary>
        public enum RequestState
        {
            Undefined,
            InQueue,
            Processing,
            Returned,
            TimedOut
        }

        /// <summary>
        /// Counts failed attempts from timeouts and empty replies; InternalUpdate compares it with
        /// MaxAttempts.
        /// </summary>
        public int Attempts;
        /// <summary>
        /// Receives the raw response text, also for expired-session and unknown-player replies.
        /// </summary>
        public Action<string> CallBackAction;

        /// <summary>
        /// When true, failures raise TryingToReconnect and exceeding MaxAttempts raises
        /// ConnectionLost. When false, failures raise no event and exceeding MaxAttempts only logs
        /// an error.
        /// </summary>
        public bool HaltOnError = true;
        public RequestState State = RequestState.Undefined;
        public string Url;

        public override string ToString()
        {
            return string.Format("CallBackAction: {0}, Attempts: {1}, HaltOnError: {2}, Url: {3}", CallBackAction, Attempts, HaltOnError, Url);
        }
    }
}
