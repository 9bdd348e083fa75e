using System;
using System.Xml;
using UnityEngine;

/// <summary>
/// One level attempt: start time, level name, time taken and outcome, stored as a single XML
/// element.
/// </summary>
public class SessionData {

	public enum Outcome
	{
		/// <summary>
		/// The numeric values are sent in telemetry, so reordering or inserting members changes
		/// what the server receives.
		/// </summary>
		Sucess, 
		Retry,      
		Exit,
		Mine,       //	This session ended when the player hit a mine.
		Asteroid,   //	This session ended when the player hit an asteroid.
		BlackHole,  //	This session ended when the player hit a black hole.
		Electricity,//	This session ended when the player hit an Electricity.
		Heat,       //	This session ended when the player hit a burning wall.
		Spider      //	This session ended when the player hit a spider.
	}
    /// <summary>
    /// Set when the object is created, so it records when the attempt was logged.
    /// </summary>
    private DateTime    m_date = DateTime.Now;
    private string      m_levelName;             // name of level 
    private float       m_time;                  //time of level
    private Outcome     m_outcome;

    public SessionData() { }
    public SessionData(string levelName, float time, Outcome outcome)
    {
        m_levelName = levelName; m_time = time; m_outcome = outcome;
    }
    /// <summary>
    /// A description that matches none of these leaves the outcome at its default, the first
    /// member.
    /// </summary>
    public SessionData(string levelName, float time, string description)
    {
        m_levelName = levelName; m_time = time;
        if (description == "blackhole") m_outcome = Outcome.BlackHole;
        else if (description == "electricity") m_outcome = Outcome.Electricity;
        else if (description == "heat") m_outcome = Outcome.Heat;
        else if (description == "enemy") m_outcome = Outcome.Spider;
        else if (description == "mine") m_outcome = Outcome.Mine;
        else if (description == "hazard") m_outcome = Outcome.Asteroid;
    }
    private static string nodeName = "SessionData";
    public void Serialize(ref XmlTextWriter writer)
    {
        writer.WriteStartElement(nodeName);
        {
            // "u" is the sortable UTC format, which DeSerialize reads back with AssumeUniversal.
            writer.WriteAttributeString("date", m_date.ToUniversalTime().ToString("u"));
            writer.WriteAttributeString("levelName", m_levelName);
            // Uses the current culture, so a device using comma decimals writes text that
            // float.Parse may misread under a different culture.
            writer.WriteAttributeString("time", m_time.ToString());
            writer.WriteAttributeString("outcome", m_outcome.ToString());
        }
        writer.WriteEndElement();
    }
    /// <summary>
    /// Returns false on a wrong element name or any missing or malformed attribute; fields set
    /// before the failure keep their new values.
    /// </summary>
    public bool DeSerialize(XmlNode node)
    {
        if (node.Name != nodeName) return false;
        try
        {
            if (!DateTime.TryParseExact(node.Attributes["date"].Value,
                    "u", null, System.Globalization.DateTimeStyles.AssumeUniversal
                    , out m_date)) return false;
            m_levelName = node.Attributes["levelName"].Value;
            m_time = float.Parse(node.Attributes["time"].Value);
            // Expects the enum member name as written by Serialize.
            m_outcome = (Outcome)Enum.Parse(typeof(Outcome), node.Attributes["outcome"].Value);

        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            return false;
        }
        return true;
    }
    public DateTime Date { get { return m_date; } }
    public string LevelName { get { return m_levelName; } }
    public float Time { get { return m_time; } }
    public Outcome Outc { get { return m_outcome; } }
}
