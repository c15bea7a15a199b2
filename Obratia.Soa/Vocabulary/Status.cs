/*
 * An XML-serializable status record holding a name, an occurrence time and an observable list of
 * sessions. Sessions are added as given and removed by name, and IsComplete combines their
 * completion flags into one answer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

using Obratia.Soa.Constants;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Vocabulary
{
    [XmlRoot("Status", Namespace = "urn:obratia.net:soa:core")]
    [Serializable]
    public class Status : Document
    {
        private string name;
        private DateTime occurred = DateTime.MinValue; // Need to robustly initialize this to be "never".
        private ObservableCollection<Session> sessions;

        /// <remarks/>
        public Status()
        {
            // The list is created here so the session methods work on a new instance; assigning
            // null through Sessions makes those methods throw.
            sessions = new ObservableCollection<Session>();
        }

        /// <remarks/>
        [XmlElement("Session", Namespace = "urn:obratia.net:soa:core")]
        virtual public ObservableCollection<Session> Sessions
        {
            get
            {
                return sessions;
            }
            set
            {
                sessions = value;
            }
        }

        /// <remarks/>
        [XmlAttribute("name", Namespace = "urn:obratia.net:soa:core")]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <remarks/>
        [XmlAttribute("occurred", Namespace = "urn:obratia.net:soa:core")]
        public DateTime Occurred
        {
            get
            {
                return occurred;
            }
            set
            {
                occurred = value;
            }
        }

        /// <summary>
        /// No sessions means not complete; otherwise &amp;&amp; stays true only while each session
        /// reports complete and stops asking after the first false, so complete, incomplete,
        /// complete gives false.
        /// </summary>
        public bool IsComplete()
        {
		    bool isComplete = true;
		    if ( sessions.Count == 0 ) 
		    {
			    return false;
		    }
		    for ( int i = 0; i < sessions.Count; i++ ) 
		    {
			    isComplete = ( isComplete && sessions[i].IsComplete() );
		    }
		    return isComplete;
	    }

        virtual public void AddSession(Session session)
        {
            sessions.Add(session);
        }

        /// <summary>
        /// Removes only the first session with an equal Name; the break exits the loop before the
        /// changed collection would make foreach throw.
        /// </summary>
        virtual public void RemoveSession(Session session) 
        {
            foreach(Session s in sessions)
            {
                if (s.Name.Equals(session.Name))
                {
                    sessions.Remove(s);
                    break;
                }
            }
        }
    }
}
