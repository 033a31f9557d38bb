/*
 * Buffers monitor messages and machine log statistics in memory and saves them as gzip-compressed
 * XML files in the operational data folder. Producers call AddMessage, which enqueues under a lock
 * on the class type. A background thread started by the constructor takes the queue every 100 ms
 * and holds the items until more than 200 are pending, about 2000 passes have gone by, or
 * FlushData or ShutDown forces a write. Each write rereads the files from disk, merges the new
 * items and writes them back: a rolling messages file, per-day files, a cumulative per machine and
 * log stats file, and a stats file that keeps only the current day. All serialization goes through
 * one named mutex, so the writer thread, ResetMachineStats and the date queries take turns on the
 * files.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using System.Xml.Serialization;
using System.IO;
using System.IO.Compression;

using Monitorop.MonitorData;
using Logger;

using LANDETRO.Selm.UI.Lib;
using LANDETRO.Sp.LandetroNetSpHostContext.Common;
using MiscUtils.API;
using MiscUtils.Sync;
using SelmCrmiComponents.Operational;
using selmcrmi;

namespace Monitorop
{
	/// <summary>
	/// Encapsulates all functionality for writting monitor messages and 
	/// file stats.
	/// </summary>
	public class XMLStatisticsWriter
	{

		/// <summary>
		/// Every serialize and deserialize method in this class waits on this mutex and releases it
		/// in a finally block; processMessages also holds it across a whole read-merge-write pass.
		/// </summary>
		private SafeMutex mutexSync;
		
		/// <summary>
		/// Cleared by ShutDown and read by the writer thread, both under the lock on
		/// typeof(XMLStatisticsWriter); once it is false the thread makes one final forced write
		/// and then exits.
		/// </summary>
		private bool m_runThread;
		private Thread m_dbWrittingThread;
		/// <summary>
		/// Producer queue of untyped items; processMessages swaps it for a new Queue under the
		/// lock, so AddMessage never waits on file I/O.
		/// </summary>
		private Queue m_messages;
		/// <summary>
		/// These lists mirror the messages, cumulative stats and current-day stats files;
		/// processMessages reloads them from disk before each write and clears them afterwards, so
		/// between passes they are usually empty.
		/// </summary>
		private List<Message> m_messagesRS;
		private List<MachineStats> m_logStatsRS;
		private List<MachineStats> m_logStatsRTRS;
		/// <summary>
		/// Index over m_logStatsRS keyed by lowercased "machine_logname"; for example Machine
		/// "SRV01" and LogName "App" give "srv01_app". processMessages rebuilds it before merging
		/// and clears it after writing.
		/// </summary>
		private Hashtable m_logStats;

		// Used to flush data in xml files .
		private bool m_flushData;

		/// <summary>
		/// Fixed files that are fully rewritten on each save: rolling messages, cumulative stats,
		/// and stats for the current day.
		/// </summary>
		private string pathMessages = selmcrmi.Config.DataFolder_Operational + @"\stats_messages.xml.gz";
		private string pathLogStats = selmcrmi.Config.DataFolder_Operational + @"\stats_logStats.xml.gz";
		private string pathLogStatsRT = selmcrmi.Config.DataFolder_Operational + @"\stats_logStatsRT.xml.gz";

		/// <summary>
		/// Per-day templates filled with year, month and day through int.ToString(), so months and
		/// days have no zero padding in the file name.
		/// </summary>
		private string pathTodayLogStats = selmcrmi.Config.DataFolder_Operational + @"\{0}_{1}_{2}_logstats.xml.gz";
		private string pathTodayMessages = selmcrmi.Config.DataFolder_Operational + @"\{0}_{1}_{2}_messages.xml.gz";

		/// <summary>
		/// The Global\ prefix is the Windows naming convention for an object visible across
		/// sessions; this name is passed to SafeMutex.
		/// </summary>
		public static String XML_STATISTICS_WRITER = @"Global\XML_STATISTICS_MUTEX_{AA0AC054-E9A5-4c27-9D74-0B3CFF75ECA1}";

		/// <summary>
		/// When runThread is false, only the mutex is created; the lists and the queue stay null
		/// until ResetMachineStats calls LoadInitialData. Any exception during setup is logged and
		/// not rethrown.
		/// </summary>
		public XMLStatisticsWriter(bool runThread)
		{
			try
			{
				mutexSync = new SafeMutex(XML_STATISTICS_WRITER);

				// LoadInitialData must run before the thread starts, because processMessages skips
				// writing when the lists are null.
				if (runThread)
				{
					m_flushData = false;
                    LoadInitialData();
					m_messages = new Queue();
					m_runThread = true;
					m_dbWrittingThread = new Thread(new ThreadStart(DatabaseWrittingThread));
					m_dbWrittingThread.Name = "Monitor database writting thread";
					m_dbWrittingThread.Start();
				}
			}
			catch (Exception exc)
			{
				LANDETROLog.LogException(exc);
			}
		}

		/// <summary>
		/// Thread used to flush all messages to the database.
		/// </summary>
		private void DatabaseWrittingThread()
		{
			try
			{


				LANDETROLog.LogInfo("Starting database writting thread.");
				bool runThread;
				List<Message> messages;
				List<MachineStats> machineStats;
				int timeSinceLastWrite;

				// The lists are created once and passed into every processMessages call, so items
				// build up across passes until a write threshold is reached.
				runThread = true;
				messages = new List<Message>();
				machineStats = new List<MachineStats>();
				// Counts 100 ms passes; 2000 passes is at least about 200 seconds between timed
				// writes, plus the time the file work takes.
				timeSinceLastWrite = 0;
				while (runThread)
				{
					this.processMessages(ref runThread, messages, machineStats, ref timeSinceLastWrite);
					if (!runThread)
					{
						LANDETROLog.LogInfo("Stopping writting thread.");
					}
				}
			}
			catch (Exception exc)
			{
				LANDETROLog.LogException(exc);
			}
		}

		/// <summary>
		/// Shuts down the messages writer.
		/// </summary>
		public void ShutDown()
		{
			// The lock is on the type, so it is shared by every instance in the process. ShutDown
			// does not wait for the thread; the final flush happens on its next pass.
			lock (typeof(XMLStatisticsWriter))
			{
				LANDETROLog.LogInfo("Clearing run flag.");
				m_runThread = false;

			}
		}


		#region "Object Serialization Methods"
		/// <summary>
		/// Keeps only the newest 3000 entries by removing from the front of the list. For example,
		/// 3250 entries gives length 250, and the 250 oldest are removed.
		/// </summary>
		public void CleanupMessages()
		{
			int length = 0;
			int limit = 3000;
			if (m_messagesRS.Count > limit)
			{
				length = m_messagesRS.Count - limit;
			}
			for (int i = 0; i < length; i++)
			{
				m_messagesRS.RemoveAt(0);
			}

		}

      


		/// <summary>
		/// Loads all initial data from database.
		/// </summary>
		private void LoadInitialData()
		{
			try
			{
				LANDETROLog.LogInfo("Begin deseralization >> ");
               
				// The index starts empty; if the stats file has no entries, the early return below
				// leaves it that way.
				m_logStats = new Hashtable();
                m_logStatsRS = DeseralizeLogStats();
				m_logStatsRTRS = DeseralizeLogStatsRT();
				m_messagesRS = DeseralizeMessages();  
                // Instances built without the thread get a queue here, which lets
                // ResetMachineStats clear m_messages.
                m_messages = m_messages ?? new Queue();
				
				
				LANDETROLog.LogInfo("<< End deseralization ");
				// The deserializers return an empty list rather than null on a missing or
				// unreadable file, so Count is always safe here.
				if (m_logStatsRS.Count == 0) return;

				LANDETROLog.LogInfo("Begin building inital data ...");
				string key = "";
				foreach (MachineStats stats in m_logStatsRS)
				{
					// The key is lowercased to match the case-insensitive comparisons in
					// FindMachineStats and WriteMachineStats.
					key = string.Format("{0}_{1}", stats.Machine, stats.LogName); ;
					key = key.ToLowerInvariant();
					m_logStats[key] = stats;
				}

				
			}
			catch (Exception exc)
			{
				LANDETROLog.LogException(exc);
			}
		}

		/// <summary>
		/// FileMode.Create truncates the file, so the whole list replaces the previous contents;
		/// the RT and messages variants below work the same way on their own paths.
		/// </summary>
		public void SerializeLogStats(List<MachineStats> list)
		{
			
			mutexSync.WaitOne();
			try
			{


				LANDETROLog.LogInfo("Serialize Machine Stats >> ");
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<MachineStats>));
				LANDETROLog.LogInfo("Count objects - machine stats {0}",list.Count);
				using (FileStream fileStream = new FileStream(pathLogStats, FileMode.Create))
				using (GZipStream gzipStream = new GZipStream(fileStream ,System.IO.Compression.CompressionMode.Compress))
				{
					xmlSerializer.Serialize(gzipStream, list);
					gzipStream.Close();
					fileStream.Close();
				}
		
				LANDETROLog.LogInfo(" << End");
			}
			finally
			{
				mutexSync.Release();
			}


		}

		public void SerializeLogStatsRT(List<MachineStats> list)
		{

			mutexSync.WaitOne();
			try
			{

				LANDETROLog.LogInfo("Serialize Machine Stats >> ");
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<MachineStats>));
				LANDETROLog.LogInfo("Count objects - machine stats {0}", list.Count);
				using (FileStream fileStream = new FileStream(pathLogStatsRT, FileMode.Create))
				using (GZipStream gzipStream = new GZipStream(fileStream, System.IO.Compression.CompressionMode.Compress))
				{
					xmlSerializer.Serialize(gzipStream, list);
					gzipStream.Close();
					fileStream.Close();
				}

				LANDETROLog.LogInfo(" << End");
			}
			finally
			{
				mutexSync.Release();
			}


		}

		public void SerializeMessages(List<Message> list)
		{
			mutexSync.WaitOne();
			try
			{

				LANDETROLog.LogInfo("Serialize Machine Stats >> ");
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<Message>));
				LANDETROLog.LogInfo("Count objects - machine stats {0}",list.Count);
				using (FileStream fileStream = new FileStream(pathMessages, FileMode.Create))
				using (GZipStream gzipStream = new GZipStream(fileStream, System.IO.Compression.CompressionMode.Compress))
				{
					xmlSerializer.Serialize(gzipStream, list);
					gzipStream.Close();
					fileStream.Close();
				}
			
				LANDETROLog.LogInfo(" << End");
			}
			finally
			{
				mutexSync.Release();
			}


		}



		/// <summary>
		/// A missing file gives an empty list. Any read or parse error, such as a corrupt gzip
		/// stream, is logged, and an empty list is returned in its place.
		/// </summary>
		public List<MachineStats> DeseralizeLogStats()
		{
			
			List<MachineStats> resultList = new List<MachineStats>();
			try
			{
				// The existence check happens before taking the mutex, so the file can change
				// between the check and the read.
				if (File.Exists(pathLogStats))
				{
					mutexSync.WaitOne();
					try
					{
						LANDETROLog.LogInfo("Deserialize MachineStats >> ");
						// check if exist the file and deserialize
						XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<MachineStats>));
						using (FileStream fileStream = new FileStream(pathLogStats, FileMode.OpenOrCreate))
						using (GZipStream gzipStream = new GZipStream(fileStream, System.IO.Compression.CompressionMode.Decompress))
						{
							LANDETROLog.LogInfo("Count objects - machine stats  {0}", resultList.Count);
							resultList = (List<MachineStats>)xmlSerializer.Deserialize(gzipStream);
							gzipStream.Close();
							fileStream.Close();
						}
						LANDETROLog.LogInfo(" << End");
					}
					finally
					{
						mutexSync.Release();
					}
				}
			}
			catch (Exception e)
			{
				LANDETROLog.LogError(e.Message);
			}
			return resultList;
		}

		public List<MachineStats> DeseralizeLogStatsRT()
		{

			List<MachineStats> resultList = new List<MachineStats>();
			try
			{
				if (File.Exists(pathLogStatsRT))
				{
					mutexSync.WaitOne();
					try
					{
						LANDETROLog.LogInfo("Deserialize machine stats RT >> ");
						// check if exist the file and deserialize
						XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<MachineStats>));
						using (FileStream fileStream = new FileStream(pathLogStatsRT, FileMode.OpenOrCreate))
						using (GZipStream gzipStream = new GZipStream(fileStream, System.IO.Compression.CompressionMode.Decompress))
						{
							LANDETROLog.LogInfo("Count objects - machine stats rt  {0}", resultList.Count);
							resultList = (List<MachineStats>)xmlSerializer.Deserialize(gzipStream);
							gzipStream.Close();
							fileStream.Close();
						}
						LANDETROLog.LogInfo(" << End");
					}
					finally
					{
						mutexSync.Release();
					}
				}
			}
			catch (Exception e)
			{
				LANDETROLog.LogError(e.Message);
			}
			return resultList;
		}

		/// <summary>
		/// Returns the local last-write time of the messages file, or DateTime.MinValue if it does
		/// not exist, so callers can tell whether it changed.
		/// </summary>
		public DateTime GetMessagesTimestamp()
		{
			if (File.Exists(pathMessages))
			{
				return File.GetLastWriteTime(pathMessages);
			}
			else
			{
				return DateTime.MinValue;
			}
		}
		public List<Message> DeseralizeMessages()
		{
			List<Message> resultList = new List<Message>();
			try
			{
				if (File.Exists(pathMessages))
				{
					mutexSync.WaitOne();
					try
					{
						LANDETROLog.LogInfo("Deserialize Messages >> ");
						// check if exist the file and deserialize
						XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<Message>));
						using (FileStream fileStream = new FileStream(pathMessages, FileMode.OpenOrCreate))
						using (GZipStream gzipStream = new GZipStream(fileStream, System.IO.Compression.CompressionMode.Decompress))
						{
							LANDETROLog.LogInfo("Count objects - messsage  {0}", resultList.Count);
							resultList = (List<Message>)xmlSerializer.Deserialize(gzipStream);
							gzipStream.Close();
							fileStream.Close();
						}
						LANDETROLog.LogInfo(" << End");
					}
					finally
					{
						mutexSync.Release();
					}
				}
			}
			catch (Exception e)
			{
				LANDETROLog.LogError(e.Message);
			}
			return resultList;
		}
		#endregion

		#region "Message Writing Logic"

		/// <summary>
		/// Processes all messages and machine stats from the queue.
		/// </summary>
		private void processMessages(ref bool runThread, List<Message> messages,
			List<MachineStats> machineStats, ref int timeSinceLastWrite)
		{
			Queue messagesQueue;
			object item;
			string key;

			// Each call is one pass: it sleeps 100 ms, then takes whatever was queued since the
			// previous pass.
			timeSinceLastWrite += 1;
			Thread.Sleep(100);
			lock (typeof(XMLStatisticsWriter))
			{
				// Swapping in a new queue lets the items be drained and written outside the lock,
				// while producers keep enqueuing into the fresh queue.
				messagesQueue = m_messages;
				m_messages = new Queue();
				runThread = m_runThread;
				if (!runThread)
				{
					LANDETROLog.LogInfo("Flushing data because run flag was cleared!");
					// 2001 is past the 2000 threshold, so this pass writes everything pending
					// whatever the item counts are.
					timeSinceLastWrite = 2001;
				}
				if (m_flushData)
				{
					timeSinceLastWrite = 2001;
					m_flushData = false;
				}
			}

			if (!runThread)
			{
				LANDETROLog.LogInfo("Extracting {0} objects from queue.",
					messagesQueue.Count);
			}

			// Only Message and MachineStats items are kept; any other object passed to AddMessage
			// is dequeued and dropped.
			while (messagesQueue.Count > 0)
			{
				item = messagesQueue.Dequeue();
				if (item is Message)
				{
					messages.Add((Message)item);
				}

				if (item is MachineStats)
				{
					machineStats.Add((MachineStats)item);
				}
			}

			if (!runThread)
			{
				LANDETROLog.LogInfo("Writting messages to database.");
			}

			// The files are read, changed and written back as one step, so that a reset cannot
			// come in between.
			mutexSync.WaitOne();
			// If the lists were never loaded, pending messages are dropped instead of written.
			if (m_messagesRS != null)
			{
				// Writes when more than 200 messages are pending or the timer has run out; with
				// fewer messages and no timeout, they wait for a later pass.
				if (messages.Count > 200 ||
					timeSinceLastWrite >= 2000)
				{
					LANDETROLog.LogInfo("Writing {0} messages to db.",
						messages.Count);
					// The file is reread rather than reusing memory, because m_messagesRS is
					// cleared after each write and the file may have changed since.
					m_messagesRS = DeseralizeMessages();
					foreach (Message message in messages)
					{
						m_messagesRS.Add(message);	
					}
					// Trimming happens before saving, so the rolling file never holds more than
					// 3000 messages after a write.
					CleanupMessages();
					SerializeMessages(m_messagesRS);
					// Only INFO messages from this batch reach the per-day files, and it must run
					// before messages is cleared below.
					WriteCurrentDayMessages(messages);
					m_messagesRS.Clear();
					messages.Clear();
				}
			}
			else
			{
				messages.Clear();
			}




			if (!runThread)
			{
				LANDETROLog.LogInfo("Writting logstats to database.");
			}

			if (m_logStatsRTRS != null)
			{
				if (machineStats.Count > 200 ||
					timeSinceLastWrite >= 2000)
				{
					// Both stats files are reread so the merge starts from what is on disk,
					// including any removals made by ResetMachineStats.
					m_logStatsRTRS = DeseralizeLogStatsRT();
					m_logStatsRS = DeseralizeLogStats();
					try
					{
						// Errors while writing the per-day stats are logged and do not stop the
						// cumulative and RT files from being updated.
						WriteCurrentDayLogStats(machineStats);
					}
					catch (Exception exc)
					{
						LANDETROLog.LogError(exc.Message);
					}
					
					// Pruning runs before this batch is appended, so batch items stay in the RT
					// list whatever their date until the next pass.
					CleanupLogStatsRt();
					
					if (m_logStats != null)
					{
						m_logStats.Clear();
					}
					else
					{
						m_logStats = new Hashtable();
					}

					// The index is rebuilt from the freshly read list, because WriteMachineStats
					// looks up keys in m_logStats and then updates the matching entry in
					// m_logStatsRS.
					key = "";
					foreach (MachineStats stats in m_logStatsRS)
					{
						key = string.Format("{0}_{1}", stats.Machine, stats.LogName); ;
						key = key.ToLowerInvariant();
						m_logStats[key] = stats;
					}

					// Each new item is appended to the RT list as is, and also merged into the
					// cumulative list; two items with the same key in one batch merge into one
					// cumulative entry.
					foreach (MachineStats stats in machineStats)
					{
						m_logStatsRTRS.Add(stats);
						WriteMachineStats(stats);
						
					}

					SerializeLogStatsRT(m_logStatsRTRS);
					SerializeLogStats(m_logStatsRS);
					// After saving, every working list and the index are emptied; the data now
					// lives only on disk until the next pass reloads it.
					m_logStatsRS.Clear();
					m_logStats.Clear();
					machineStats.Clear();
					m_logStatsRTRS.Clear();

				}
			}
			else
			{
				machineStats.Clear();
			}
			mutexSync.Release();

			if (!runThread)
			{
				LANDETROLog.LogInfo("Exiting process messages.");
			}
			// FlushCompleted is set only on a timed or forced write; a write triggered by the
			// 200-item count alone does not reset the counter or set it.
			if (timeSinceLastWrite >= 2000)
			{
				timeSinceLastWrite = 0;
				MonitorDataManager.FlushCompleted = true;
				LANDETROLog.LogInfo("XML Monitor data flushed.");
			}
		}

		private void WriteCurrentDayMessages(List<Message> messages)
		{
			// The comparer orders by calendar day, which groups items from the same day into one
			// run, so each day file is loaded and saved once per run.
			messages.Sort(CompareMessageByDate);
			int year = 0;
			int month = 0;
			int day = 0;

			List<Message> messagesToWrite = null;
			foreach (Message item in messages)
			{
				// Non-INFO messages are skipped here, so the per-day message files and
				// GetMessagesByDate contain only INFO messages.
				if (item.Type == MessageType.INFO)
				{
					if (item.TimeStamp.Year != year || item.TimeStamp.Month != month || item.TimeStamp.Day != day)
					{

						// A change of day first saves the previous day's list, then loads the
						// existing file for the new day so earlier entries are kept.
						if (messagesToWrite != null && messagesToWrite.Count > 0)
						{
							SerializeMessageToday(messagesToWrite, year, month, day);
						}

						messagesToWrite = this.DeseralizeMessagesToday(item.TimeStamp.Year, item.TimeStamp.Month, item.TimeStamp.Day);
						year = item.TimeStamp.Year;
						month = item.TimeStamp.Month;
						day = item.TimeStamp.Day;
								
						messagesToWrite.Add(item);
					}
					else
					{
						if (messagesToWrite == null)
						{
							messagesToWrite = new List<Message>();
						}
						messagesToWrite.Add(item);
						
				
					}
					
				}
			}
			// Saves the last day's run, which the loop itself never writes.
			if (messagesToWrite != null && messagesToWrite.Count > 0)
			{
				SerializeMessageToday(messagesToWrite, year, month, day);
			}
		}


		/// <summary>
		/// Works like WriteCurrentDayMessages, but keeps every stats item and merges items with the
		/// same machine and log into one entry per day file.
		/// </summary>
		private void WriteCurrentDayLogStats(List<MachineStats> listMachineStats)
		{
			LANDETROLog.LogInfo("Start writing current day log stats >> ");
			if (listMachineStats != null)
			{
				LANDETROLog.LogInfo("Log stats count : " + listMachineStats.Count.ToString());

				LANDETROLog.LogInfo("Sort data by date");

				listMachineStats.Sort(CompareMachineStatsByDate);

				LANDETROLog.LogInfo("End sorting");
				List<MachineStats> machineStatsToWrite = null;
				int year = 0;
				int month = 0;
				int day = 0;
				int index;
				MachineStats oldMachineStats;


				foreach (MachineStats item in listMachineStats)
				{

					if (item.TimeStamp.Year != year || item.TimeStamp.Month != month || item.TimeStamp.Day != day)
					{
						if (machineStatsToWrite != null && machineStatsToWrite.Count > 0)
						{
							SerializeMachineStatsToday(machineStatsToWrite, year, month, day);
						}

						machineStatsToWrite = this.DeseralizeMachineStatsToday(item.TimeStamp.Year, item.TimeStamp.Month, item.TimeStamp.Day);
						year = item.TimeStamp.Year;
						month = item.TimeStamp.Month;
						day = item.TimeStamp.Day;
						// On the first item of a day, the existing day file may already hold an
						// entry for this machine and log, so it is merged through Add rather than
						// duplicated.
						index = FindMachineStats(machineStatsToWrite, item);
						if (index != -1)
						{
							LANDETROLog.LogInfo("Machine and Log found : update stats ");
							oldMachineStats = machineStatsToWrite[index];
							oldMachineStats.Add(item);
							machineStatsToWrite[index] = oldMachineStats;

						}
						else
						{
							LANDETROLog.LogInfo("Machine and Log not found : new stats");
							machineStatsToWrite.Add(item);
						}

					}
					else
					{
						if (machineStatsToWrite == null)
						{
							machineStatsToWrite = new List<MachineStats>();
						}

						index = FindMachineStats(machineStatsToWrite, item);
						if (index != -1)
						{
							LANDETROLog.LogInfo("Machine and Log found : update stats ");
							oldMachineStats = machineStatsToWrite[index];
							oldMachineStats.Add(item);
							machineStatsToWrite[index] = oldMachineStats;

						}
						else
						{
							LANDETROLog.LogInfo("Machine and Log not found : new stats");

							LANDETROLog.LogInfo("new stats");
							machineStatsToWrite.Add(item);

						}
					}
				}
				if (machineStatsToWrite != null && machineStatsToWrite.Count > 0)
				{
					SerializeMachineStatsToday(machineStatsToWrite, year, month, day);
				}

			}
		}


		/// <summary>
		/// Linear search for the first entry whose Machine and LogName both match, ignoring case;
		/// returns -1 when none matches or the list is empty.
		/// </summary>
		private int FindMachineStats(List<MachineStats> machineStatsToWrite, MachineStats indexMachineStats)
		{
			int result = -1;
			int i;
			for (i = 0; i < machineStatsToWrite.Count; i++)
			{
				if (string.Compare(machineStatsToWrite[i].Machine, indexMachineStats.Machine, true) == 0
				   && string.Compare(machineStatsToWrite[i].LogName, indexMachineStats.LogName, true) == 0)
				{
					result = i;
					break;
				}
			}

			return result;
		}


		private List<MachineStats> DeseralizeMachineStatsToday(int year, int month, int day)
		{
			// A missing day file gives an empty list. Unlike DeseralizeLogStats, read errors are
			// not caught here and go to the caller.
			if (!File.Exists(string.Format(pathTodayLogStats, year.ToString(), month.ToString(), day.ToString())))
			{
				return new List<MachineStats>();
			}
			string path = string.Format(pathTodayLogStats, year.ToString(), month.ToString(), day.ToString());
			List<MachineStats> resultList = new List<MachineStats>();
			
			mutexSync.WaitOne();
			try
			{
				LANDETROLog.LogInfo("Deserialize Machine Stats Today >> ");
				// check if exist the file and deserialize
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<MachineStats>));
				using (FileStream fileStream = new FileStream(path, FileMode.OpenOrCreate))
				using (GZipStream gzipStream = new GZipStream(fileStream, System.IO.Compression.CompressionMode.Decompress))
				{
					resultList = (List<MachineStats>)xmlSerializer.Deserialize(gzipStream);
					gzipStream.Close();
					fileStream.Close();
				}
				LANDETROLog.LogInfo(" << End");
			}
			finally
			{
				mutexSync.Release();
			}

			return resultList;
		}

		/// <summary>
		/// Overwrites the day file with the full merged list for that day.
		/// </summary>
		private void SerializeMachineStatsToday(List<MachineStats> machineStatsToWrite, int year, int month, int day)
		{

			mutexSync.WaitOne();
			try
			{
  
				string path = string.Format(pathTodayLogStats, year.ToString(), month.ToString(), day.ToString());

				LANDETROLog.LogInfo("Serialize Log Stats Today >> ");
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<MachineStats>));
				LANDETROLog.LogInfo("Count objects - log stats {0}", machineStatsToWrite.Count);
				using (FileStream fileStream = new FileStream(path, FileMode.Create))
				using (GZipStream gzipStream = new GZipStream(fileStream, System.IO.Compression.CompressionMode.Compress))
				{
					xmlSerializer.Serialize(gzipStream, machineStatsToWrite);
					gzipStream.Close();
					fileStream.Close();
				}
				LANDETROLog.LogInfo(" << End");
			}
			finally
			{
				mutexSync.Release();
			}
		}

		/// <summary>
		/// Only the year, month and day of the argument are used; a day with no file gives an empty
		/// list.
		/// </summary>
		public List<Message> GetMessagesByDate(DateTime date)
		{
			
			LANDETROLog.LogInfo("Get Messages by date >> ");
			List<Message> resultList = new List<Message>();
			int year = date.Year;
			int month = date.Month;
			int day = date.Day;
			resultList = this.DeseralizeMessagesToday(year, month, day);
			LANDETROLog.LogInfo("<< End");
			return resultList;
		}

		public List<MachineStats> GetMachineStatsByDate(DateTime date)
		{
			
			LANDETROLog.LogInfo("Get MachineStats by date >>");
			List<MachineStats> resultList = new List<MachineStats>();
			int year = date.Year;
			int month = date.Month;
			int day = date.Day;
			resultList = this.DeseralizeMachineStatsToday(year, month, day);
			LANDETROLog.LogInfo("<< End");
			return resultList;
		}


		/// <summary>
		/// Overwrites the day's messages file with the full list that the caller built from the
		/// existing file plus new items.
		/// </summary>
		private void SerializeMessageToday(List<Message> messagesToWrite, int year, int month, int day)
		{
			mutexSync.WaitOne();
			try
			{
			
				string path = string.Format(pathTodayMessages, year.ToString(), month.ToString(), day.ToString());

				LANDETROLog.LogInfo("Serialize Messages Today >> ");
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<Message>));
				LANDETROLog.LogInfo("Count objects - messages {0}", messagesToWrite.Count);
				using (FileStream fileStream = new FileStream(path, FileMode.Create))
				using (GZipStream gzipStream = new GZipStream(fileStream, System.IO.Compression.CompressionMode.Compress))
				{
					xmlSerializer.Serialize(gzipStream, messagesToWrite);
					gzipStream.Close();
					fileStream.Close();
				}
				LANDETROLog.LogInfo("<< End");
			}
			finally
			{
				mutexSync.Release();
			}
		}

		/// <summary>
		/// A missing file gives an empty list; read errors are not caught here and go to the
		/// caller.
		/// </summary>
		private List<Message> DeseralizeMessagesToday(int year, int month, int day)
		{
			if (!File.Exists(string.Format(pathTodayMessages, year.ToString(), month.ToString(), day.ToString())))
			{
				return new List<Message>();
			}
			string path = string.Format(pathTodayMessages, year.ToString(), month.ToString(), day.ToString());
			List<Message> resultList = new List<Message>();

			mutexSync.WaitOne();
			try
			{
				LANDETROLog.LogInfo("Deserialize Messages Today >> ");
				// check if exist the file and deserialize
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<Message>));
				using (FileStream fileStream = new FileStream(path, FileMode.OpenOrCreate))
				using (GZipStream gzipStream = new GZipStream(fileStream, System.IO.Compression.CompressionMode.Decompress))
				{
					resultList = (List<Message>)xmlSerializer.Deserialize(gzipStream);
					gzipStream.Close();
					fileStream.Close();
				}
				LANDETROLog.LogInfo(" << End");
			}
			finally
			{
				mutexSync.Release();
			}
			return resultList;
		}
		#endregion
		#region "Comparers"
		/// <summary>
		/// Returns 0 for any two messages on the same calendar day, whatever their time; otherwise
		/// compares full timestamps, which orders the days ascending.
		/// </summary>
		private static int CompareMessageByDate(Message m1, Message m2)
		{
			if (m1.TimeStamp.Day == m2.TimeStamp.Day && m1.TimeStamp.Month == m2.TimeStamp.Month && m1.TimeStamp.Year == m2.TimeStamp.Year)
			{
				return 0;
			}
			else
			{
				return DateTime.Compare(m1.TimeStamp, m2.TimeStamp);
			}
		}

		private static int CompareMachineStatsByDate(MachineStats m1, MachineStats m2)
		{
			if (m1.TimeStamp.Day == m2.TimeStamp.Day && m1.TimeStamp.Month == m2.TimeStamp.Month && m1.TimeStamp.Year == m2.TimeStamp.Year)
			{
				return 0;
			}
			else
			{
				return DateTime.Compare(m1.TimeStamp, m2.TimeStamp);
			}
		}
		#endregion

		

		#region "Public Methods"

		/// <summary>
		/// Adds a message to the queue to be written in the queue.
		/// </summary>
		public void AddMessage(object message)
		{
			// Uses the same type-wide lock as processMessages, so an enqueue cannot land in a
			// queue that has already been swapped out and drained.
			lock (typeof(XMLStatisticsWriter))
			{
				try
				{
					m_messages.Enqueue(message);
				}
				catch (Exception exc)
				{
					LANDETROLog.LogException(exc);
				}

			}
		}

		/// <summary>
		/// Merges one stats item into m_logStats and m_logStatsRS. It expects the index to have
		/// just been rebuilt from m_logStatsRS, as processMessages does; if that list is null,
		/// nothing happens.
		/// </summary>
		private void WriteMachineStats( MachineStats stats)
		{
			try
			{
				LANDETROLog.LogInfo("Writing machine stats for {0}", stats.Machine);
				if (m_logStatsRS != null)
				{
					// process machine stats
					string key = string.Format("{0}_{1}", stats.Machine, stats.LogName);
					key = key.ToLowerInvariant();
					bool oldStatsUpdate;
					// With an existing key, the new numbers are added into the stored entry
					// through MachineStats.Add, and that merged entry is what goes into the list
					// below.
					if (m_logStats.ContainsKey(key))
					{
						LANDETROLog.LogInfo("Machine stats found,updating");
						oldStatsUpdate = true;
						MachineStats toUpdate = (MachineStats)m_logStats[key];
						toUpdate.Add(stats);
						m_logStats[key] = toUpdate;
						stats = toUpdate;

					}
					else
					{
						LANDETROLog.LogInfo("New machine stats");
						oldStatsUpdate = false;
						m_logStats[key] = stats;
					}

					if (oldStatsUpdate)
					{
						LANDETROLog.LogInfo("Updating old stats into db");
						int indx = 0;
						foreach (MachineStats machineStats in m_logStatsRS)
						{
							if (string.Compare(machineStats.Machine, stats.Machine, true) == 0
								&& string.Compare(machineStats.LogName, stats.LogName, true) == 0)
							{
								break;
							}
							indx++;
						}
						// If no list entry matches, indx equals Count and nothing is replaced.
						if (indx < m_logStatsRS.Count)
						{
							m_logStatsRS[indx] = stats;
						}
					}
					else
					{
						LANDETROLog.LogInfo("Inserting new stats");
						m_logStatsRS.Add(stats);
					}
				}


			}
			catch (Exception exc)
			{
				LANDETROLog.LogException(exc);
			}
		}

		/// <summary>
		/// Erases all statistics for a certain machine.
		/// </summary>
		public void ResetMachineStats(string machine)
		{
			mutexSync.WaitOne();
			try
			{
				LoadInitialData();
				lock (typeof(XMLStatisticsWriter))
				{
					// "%" means every machine: it clears both stats lists, the index and any items
					// still queued and not yet taken by the writer thread.
					if (machine == "%")
					{
						m_logStats.Clear();
						m_logStatsRS.Clear();
						m_logStatsRTRS.Clear();
						m_messages.Clear();
					}
					else
					{
						// Walks backwards so RemoveAt does not shift entries that have not been
						// checked yet; the machine name is matched ignoring case.
						for (int i = m_logStatsRS.Count - 1; i >= 0; i--)
						{
							if (string.Compare(m_logStatsRS[i].Machine, machine, true) == 0)
							{
								m_logStatsRS.RemoveAt(i);
							}
						}

						for (int i = m_logStatsRTRS.Count - 1; i >= 0; i--)
						{
							if (string.Compare(m_logStatsRTRS[i].Machine, machine, true) == 0)
							{
								m_logStatsRTRS.RemoveAt(i);
							}
						}
					}
					
					// The index is not updated in the per-machine branch; processMessages rebuilds
					// it from m_logStatsRS before its next merge. The messages file is not changed
					// by a reset.
					SerializeLogStats(m_logStatsRS);
					SerializeLogStatsRT(m_logStatsRTRS);

				}
			}
			catch (Exception exc)
			{
				LANDETROLog.LogException(exc);
			}
			finally
			{
				mutexSync.Release();
			}
		}



		/// <summary>
		/// Removes RT entries from any earlier calendar day, leaving only today's entries in the RT
		/// file.
		/// </summary>
		private void CleanupLogStatsRt()
		{
			try
			{




				// Both OA values are shifted by the same 2 and truncated to whole days. For
				// example, now 100.75 gives 98; an entry at 99.9 gives 97 and is removed, while
				// one at 100.1 gives 98 and is kept.
				DateTime now = DateTime.Now;
				double doubleDate = now.ToOADate();
				doubleDate -= 2;
				int currentDate = (int)doubleDate;
				for (int i = m_logStatsRTRS.Count - 1; i >= 0; i--)
				{
					double rdIndexDate = m_logStatsRTRS[i].TimeStamp.ToOADate();
					rdIndexDate -= 2;
					int indexDate = (int) rdIndexDate;
					if(indexDate < currentDate)
					{
						m_logStatsRTRS.RemoveAt(i);
					}
				}

			}
			catch (Exception exc)
			{
				LANDETROLog.LogException(exc);
			}
		}

		/// <summary>
		/// The writer thread reads and resets this flag on its next pass, within about 100 ms, and
		/// forces a full write followed by FlushCompleted.
		/// </summary>
		public void FlushData()
		{
			//  Set the flag .
			lock (typeof(XMLStatisticsWriter))
			{
				m_flushData = true;
			}
		}


		#endregion

		#region"Properties"

		/// <summary>
		/// Exposes the live index rather than a copy; processMessages clears it after each write
		/// pass, so between passes it is normally empty.
		/// </summary>
		public Hashtable LogStats
		{
			get
			{
				return m_logStats;
			} set
			{
				m_logStats = value;
			}
		}

		#endregion
	}
}
