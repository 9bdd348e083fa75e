/*
 * Collects finished play sessions and uploads them one by one to a telemetry server, keeping
 * pending ones in an XML file across runs. Sessions enter a queue through Add; OnEnable loads the
 * saved queue and starts the UploadThread coroutine, OnDisable stops it and saves, and pausing
 * saves too. The coroutine waits for a local-area network connection, sends the oldest session as
 * an HTTP GET and removes it only on success, backing off after failures. A server status header
 * can switch uploads off, and that choice is saved with the queue.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;


public class TelemetryManager : MonoBehaviour
{
	public enum StatusCode
	{
		DontCallAgain = 1	// the app will not send telemetry any more.
	}
    const string        versionString       = "af1";
    const string        telemetryFileName   = "telemetry.xml";
    const string        nodeName            = "TelemetryManagerV1";
    const int           maxSessionLog       = 64;

    const float         resendTimeOutMultiplier   = 1.5f;   
    const float         noWiFiRetryTime           = 60;     // how ofter tu check the wifi, if not avsilable
    const float         waitDataTime              = 40;
    
    const float         resendTimeOutInitial      = 15f;
    /// <summary>
    /// Grows by 1.5 on each failure without a cap: 15, 22.5, 33.75 seconds and so on; a success
    /// sets it back to 15.
    /// </summary>
    float   m_resendTimeOut             = resendTimeOutInitial;        //  idle between requests
    
    /// <summary>
    /// Saved and loaded with the queue, so once cleared the upload loop exits at once on later runs
    /// too.
    /// </summary>
    bool    m_call  = true;                             // if server send as DeCallAgain we break own actio

    Queue<SessionData> m_sessions   = new Queue<SessionData>();

    public static TelemetryManager Instance = null;
	void Awake()
	{
        Instance = this;
	}

    void Start()
    {
        DontDestroyOnLoad(this);
    }
    void OnEnable()
    {
        Load();
        StartCoroutine("UploadThread");
    }
    void OnDisable()
    {
        StopCoroutine("UploadThread");
        Save();
    }
    public IEnumerator UploadThread()
    {
        while (m_call)  //  check if mwssage "don call me more" ned received
        {
            // Polls once a minute until the device reports a local-area network connection; no
            // request is made over other connections.
            while (iPhoneSettings.internetReachability != iPhoneNetworkReachability.ReachableViaLocalAreaNetwork) 
                yield return new WaitForSeconds(noWiFiRetryTime);
            if (m_sessions.Count > 0)
            {
                // Peek, not Dequeue: the session stays at the head until the server accepts it, so
                // a failing session holds back later ones and is retried.
                SessionData session = m_sessions.Peek();

                string uniqueId = iPhoneSettings.uniqueIdentifier;
                // Time is sent as whole milliseconds, so 12.3456 seconds becomes 12345, and the
                // outcome as its enum index, so Heat becomes 7.
                string requestURL = "http://telemetry.example/rbtelemetry?u=" + uniqueId +
                                    "&d=" + WWW.EscapeURL(session.Date.ToUniversalTime().ToString("u"))+
                                    "&v=" + versionString +
                                    "&l=" + WWW.EscapeURL(session.LevelName) +
                                    "&t=" + (int)(session.Time*1000.0f) +
                                    "&o=" + (int)session.Outc;

                WWW request = new WWW(requestURL);
                yield return request;

                if (request.error == null)
                {
                    string statusCodeString;
                    if (request.responseHeaders.TryGetValue("SC", out statusCodeString)) //check TelemetryManager.StatusCode
                    {
                        int statusCode = int.Parse(statusCodeString);
                        switch (statusCode)
                        {
                            case (int)StatusCode.DontCallAgain:
                                m_call = false;
                                break;
                        }
                    }
                    // The session is dropped even when the reply also asked to stop, and a success
                    // resets the backoff to 15 seconds.
                    m_sessions.Dequeue();               // delete just send message
                    m_resendTimeOut = resendTimeOutInitial;
                }
                else
                {
                    yield return new WaitForSeconds(m_resendTimeOut);               // wait and try again 
                    m_resendTimeOut *= resendTimeOutMultiplier;
                }
            }
            else
            {
                yield return new WaitForSeconds(waitDataTime);
            }
        }
    }
    void OnApplicationPause()
    {
        Save();
        
    }

    void Save()
    {
        // Writes the whole queue over the previous file; any exception abandons the save, and
        // finally still closes the writer.
        string fileName = AndroidUtils.GetFilesDir() + "/" + telemetryFileName;
        XmlTextWriter writer = null;
        try
        {
                writer = new XmlTextWriter(fileName, System.Text.Encoding.ASCII);
                writer.Formatting = Formatting.Indented;
                writer.Indentation = 2;
                Serialize(ref writer);
        }
        catch (Exception)
        {
            return;
        }
        finally
        {
                if (writer != null) writer.Close();
        }
    }
    void Load()
    {
        string fileName = AndroidUtils.GetFilesDir() + "/" + telemetryFileName;
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        try
        {
            doc.Load(fileName);
            m_sessions.Clear();
            // The root is matched by name in DeSerialize and other nodes are skipped; a file that
            // fails to load throws before the Clear, leaving the queue untouched.
            foreach (XmlNode child in doc.ChildNodes)
            {
                DeSerialize(child);
            }
        }
        catch (Exception)
        {
            return;
        }
    }
    void Serialize(ref XmlTextWriter writer)
    {
        writer.WriteStartElement(nodeName);
        writer.WriteAttributeString("call", m_call.ToString());

        foreach (SessionData session in m_sessions)
        {
            session.Serialize(ref writer);
        }

        writer.WriteEndElement();
    }
    bool DeSerialize(XmlNode node)
    {
        if (node.Name != nodeName) return false;
        // A missing call attribute throws here and Load's catch ends the load; children that
        // SessionData rejects are skipped one by one.
        m_call = bool.Parse(node.Attributes["call"].Value);

        foreach (XmlNode child in node.ChildNodes)
        {
                SessionData session = new SessionData();
                if (session.DeSerialize(child)) m_sessions.Enqueue(session);
        }
        return true;
    }
    public void Add(SessionData session)
    {
        // Once 64 sessions are waiting, new ones are dropped rather than replacing older ones.
        if (m_sessions.Count < maxSessionLog)
            m_sessions.Enqueue(session);
    }
}
