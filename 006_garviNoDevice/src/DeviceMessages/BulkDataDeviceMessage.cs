using System;
using System.IO;
using System.Linq;
using Ionic.Zip;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;

namespace garviNo.Device.DeviceMessages
{
	/// <summary>
	/// Transfers content data to an iDevice
	/// </summary>
	public class BulkDataDeviceMessage : DeviceMessageBase
	{
		/// <summary>
		/// Resolved once per type, so the logger has to be registered with the container before
		/// this class is first used.
		/// </summary>
		private static garviNo.Cornerstone.Utility.ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(BulkDataDeviceMessage));
        
		public BulkDataDeviceMessage() { }

		/// <summary>
		/// file type identifier
		/// </summary>
		public enum ContentBelongsTo
		{
			ActiveTest = 0,
			ActiveConstructedResponseSession,
			// The question screenshot of a verbal session; no member above means the same.
			VerbalSession,
		}

		/// <summary>
		/// a GUID assigned to the file before sending its first byte across the virtual wire
		/// </summary>
		public Guid DataID { get; set; }

		/// <summary>
		/// the leaf-name of the file being transferred
		/// </summary>
		/// <remarks>
		/// an exception is if the file is a .zip file because some other high-level code
		/// built the .zip file to consolidate several files into one download (also used
		/// to send all files from one directory level down to the iDevice)
		/// </remarks>
		public string Name { get; set; }

		/// <summary>
		/// the number of bytes of data carried in this packet
		/// </summary>
		public int DataLength { get; set; }

		/// <summary>
		/// our progress outof TotalPackets
		/// </summary>
		public int PacketNumber { get; set; }
		
		/// <summary>
		/// the number of packets it takes to send the file
		/// </summary>
		public int TotalPackets { get; set; }

		/// <summary>
		/// content of the file
		/// </summary>
		public byte[] DataBuffer { get; set; }

		/// <summary>
		/// meaning as described above
		/// </summary>
		public ContentBelongsTo ContentOwner { get; set; }

		/// <inheritdoc />
		public override DeviceMessageId MessageId
		{
			get { return DeviceMessageId.BulkDataDeviceMessage; }
		}

		/// <inheritdoc />
		public override void ReadPacket(BinaryReader reader)
		{
			// The read order must match the write order in WritePacket exactly; the Guid travels
			// as its string form.
			this.DataID = new Guid(reader.ReadString());
			this.Name = reader.ReadString();
			this.DataLength = reader.ReadInt32();
			this.PacketNumber = reader.ReadInt32();
			this.TotalPackets = reader.ReadInt32();

			// Checked before any buffer is allocated, so a bad length throws rather than causing
			// an allocation error.
			if (this.DataLength < 0)
			{
				throw new InvalidDataException("bulk data packet has a negative data length");
			}

			if (this.DataBuffer == null)
			{
				this.DataBuffer = ReadPayload(reader, this.DataLength);
			}
			else
			{
				// Handle the scenario where this instance of the class was recycled and the 
				// data buffer is already the correct size 
				if (this.DataBuffer.Length < this.DataLength)
				{
					this.DataBuffer = ReadPayload(reader, this.DataLength);
				}
				else
				{
					// When the buffer is reused, bytes past DataLength are left over from earlier
					// data, so use DataLength and not DataBuffer.Length. Reads repeat until
					// DataLength bytes have arrived or the stream ends.
					int offset = 0;
					while (offset < this.DataLength)
					{
						int read = reader.Read(this.DataBuffer, offset, this.DataLength - offset);
						if (read <= 0)
						{
							break;
						}
						offset += read;
					}
				}
			}

		    // ContentOwner comes after the payload, so the payload must be read in full first or
		    // this value will be misread.
		    this.ContentOwner = (ContentBelongsTo)reader.ReadInt32();
		}

		private static byte[] ReadPayload(BinaryReader reader, int count)
		{
			using (MemoryStream payload = new MemoryStream())
			{
				// The buffer is capped at 64 KB, so a large claimed length does not allocate
				// everything at once.
				byte[] chunk = new byte[Math.Min(count, 64 * 1024)];
				int remaining = count;
				while (remaining > 0)
				{
					int read = reader.Read(chunk, 0, Math.Min(remaining, chunk.Length));
					if (read <= 0)
					{
						// If the stream ends early the result is shorter than count, and no error
						// is raised.
						break;
					}
					payload.Write(chunk, 0, read);
					remaining -= read;
				}
				return payload.ToArray();
			}
		}

		/// <inheritdoc />
		public override void WritePacket(BinaryWriter writer)
		{
			writer.Write(this.DataID.ToString());
			writer.Write(this.Name);
			writer.Write(this.DataLength);
			writer.Write(this.PacketNumber);
			writer.Write(this.TotalPackets);
			// Only the first DataLength bytes are sent, because the buffer can be larger than the
			// compressed data.
			writer.Write(this.DataBuffer, 0, this.DataLength);
			writer.Write((int)this.ContentOwner); 
		}

        /// <summary>
        /// used for detecting if a file exists (and can be opened) before initiating a download
        /// </summary>
        public static bool CanOpenFile(string filePath)
        {
            bool canOpen = true;
            try
            {
                FileInfo file = new FileInfo(filePath);

                if (!file.Exists)
                {
                    canOpen = false;
                }

                // If the file does not exist, reading Length throws, and the catch below returns
                // false.
                if (file.Length == 0)
                {
                    canOpen = false;
                }

                using (FileStream fs = file.OpenRead())
                {
                    fs.Close();                
                }
            }
            catch (Exception)
            {
                canOpen = false;
            }

            return canOpen;
        }

        /// <summary>
        /// Test is a path represents a directory
        /// </summary>
        /// <returns>true if the path is a directory, else false</returns>
        public static bool IsPathDirectory(String path)
        {
            if (path != null)
            {
                // get the file attributes for file or directory
                try
                {
                    FileAttributes attr = File.GetAttributes(path);
                    //detect whether its a directory or file
                    if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        log.Debug("Attributes indicate that" + path + " is a directory");
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    log.Warn("IsPathDirectory: Error checking path : " + path + " : " + ex.Message);
                }
            }
            return false;
        } 
        
		//shorthand for sending the file to a single device
		/// <inheritdoc />
		public static void TransferFile(
            ContentBelongsTo contentOwner,
            Guid fileID, 
            string filePath, 
            IDeviceTransceiver device)
		{
            TransferFile(contentOwner, fileID, filePath, new IDeviceTransceiver[] { device });
		}

		/// <inheritdoc />
		public static void TransferFile(
            ContentBelongsTo contentOwner,
            Guid fileID, 
            string filePath, 
            IDeviceTransceiver[] devices)
		{
            // The callback gets a device index from 0 to devices.Length - 1 and returns whether
            // that send succeeded.
            TransferFile(contentOwner, fileID, filePath, devices.Length, (idx_, msg_) => 
            {
                return devices[idx_].SendMessage(msg_);
            });
		}

		// shortcut overload for byte array
		/// <inheritdoc />
		public static void TransferFile(
            ContentBelongsTo contentOwner,
            Guid fileID, 
            string fileName, 
            System.Collections.Generic.IList<byte> imageBuffer, 
            IDeviceTransceiver device)
		{
			TransferFile(contentOwner, fileID, fileName, imageBuffer, new IDeviceTransceiver[] { device });
		}


        /// <inheritdoc />
        public static void TransferFile(
            ContentBelongsTo contentOwner, 
            Guid fileID, 
            string fileName, 
            System.Collections.Generic.IList<byte> imageBuffer, 
            IDeviceTransceiver[] devices)
        {
            TransferFile(contentOwner, fileID, fileName, imageBuffer, devices.Length, (idx_, msg_) =>
            {
                return devices[idx_].SendMessage(msg_);
            });
        }


		private static void SendToDevices(
            ContentBelongsTo contentOwner,
            string name,
            Guid DataId,
            Stream streamToSend,
            int deviceCount,
            Func<int, IDeviceMessage, bool> fnSendMessageToDevice)
		{
			LZF lzf = new LZF();

			// the size of each packet we are sending
			int packetSize = 100 * 1024;

			byte[] readBuffer = new byte[packetSize];
			int bytesRead = 0;
			int bytesTotal = (int)streamToSend.Length;

			// The output buffer is four times the input size, leaving room in case compression
			// makes data larger.
			byte[] compressBuffer = new byte[packetSize * 4];
			int bytesToDeviceTotal = 0;

			DateTime startTime = DateTime.Now;

			//carry this across the loops: it does not need to be allocated in each iteration
			BulkDataDeviceMessage msg = new BulkDataDeviceMessage { ContentOwner = contentOwner, Name = name, DataID = DataId };
			// For example, 250 KB of data gives ceil(256000 / 102400) = 3 packets. An empty stream
			// gives 0 packets and the loop never runs.
			msg.TotalPackets = (int)Math.Ceiling(bytesTotal / (double)packetSize);

			log.Debug(string.Format("Sending stream with total length of [{0}] bytes [{1} packets] to {2} devices",
				bytesTotal, msg.TotalPackets, deviceCount));

			int payloadLen = 0;
			while (bytesRead < bytesTotal)
			{
				// Packet numbers start at 1, so the last packet's number equals TotalPackets.
				msg.PacketNumber++;

				payloadLen = streamToSend.Read(readBuffer, 0, packetSize);
				// Read returning 0 passes this check; if the stream ends before Length, bytesRead
				// stops growing.
				if (payloadLen >= 0)
				{
					byte[] uncompressedBuffer = null;
					if (payloadLen < packetSize)
					{
						uncompressedBuffer = new byte[payloadLen];
						// A short last chunk gets buffers sized to fit it, so only its bytes are
						// compressed.
						compressBuffer = new byte[(payloadLen * 4)];
						Array.Copy(readBuffer, uncompressedBuffer, payloadLen);
					}
					else
					{
						uncompressedBuffer = readBuffer;
					}

					int compressedLen = lzf.Compress(uncompressedBuffer, uncompressedBuffer.Length, compressBuffer, compressBuffer.Length);
					msg.DataLength = compressedLen;
					msg.DataBuffer = compressBuffer;

					for(int i=0; i<deviceCount; i++)
					{
						// A failed send is only logged; the other devices and later packets are
						// still sent.
						if (!fnSendMessageToDevice(i, msg))
						{
							log.Warn(string.Format("[SendToDevices] Failed to send packet #{0} to device #{1}",
								msg.PacketNumber, i));
						}
					}

					if (msg.PacketNumber % 100 == 0 || msg.PacketNumber == msg.TotalPackets)
					{
						log.Debug(string.Format("{0} packets of {1} sent",
							msg.PacketNumber, msg.TotalPackets));
					}

					// Progress is counted in uncompressed bytes, because that is what is compared
					// with the stream length.
					bytesRead += uncompressedBuffer.Length;
					bytesToDeviceTotal += compressedLen;
				}
				else
				{
					throw new IOException("Failed to read from stream");
				}
			}

			log.Debug("Sent total of [" + bytesRead + "] bytes compressed down to [" + bytesToDeviceTotal + "] bytes in " +
					  DateTime.Now.Subtract(startTime).TotalSeconds + " seconds");
		}
		
        /// <inheritdoc />
		public static void TransferFile(
			ContentBelongsTo contentOwner, 
			Guid fileID, 
			string filePath,
			int deviceCount,
			Func<int, IDeviceMessage, bool> fnSendMessageToDevice)
        {
            // With no devices, nothing is sent and no file check is done.
            if (deviceCount <= 0)
            {
                return;
            }

            FileInfo fi = new FileInfo(filePath);
            if (!fi.Exists)
            {
                throw new ArgumentException(
                    string.Format("file \"{0}\" does not exist in the local file system", filePath));
            }

            using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                SendToDevices(
                    contentOwner, 
                    fi.Name, 
                    fileID, 
                    fileStream, 
                    deviceCount, 
                    fnSendMessageToDevice);
            }
        }

        public static void TransferFile(
            ContentBelongsTo contentOwner, 
            Guid fileID, 
            string fileName,
            System.Collections.Generic.IList<byte> imageBuffer,
            int deviceCount,
            Func<int, IDeviceMessage, bool> fnSendMessageToDevice)
        {
            if (deviceCount <= 0)
            {
                return;
            }

            // Empty buffers are rejected here, but this method does not check for an empty file on
            // disk.
            if (imageBuffer.Count == 0)
            {
                throw new ArgumentException(string.Format(
                    "file \"{0}\" is a zero-length file", fileName));
            }

			using (MemoryStream memoryStream = new MemoryStream(imageBuffer.ToArray()))
			{
				SendToDevices(
					contentOwner, 
					fileName, 
					fileID, 
					memoryStream, 
					deviceCount, 
					fnSendMessageToDevice);
			}

        }
		
		/// <summary>
		/// used to send a bundled of files or an entire folder of content to students
		/// </summary>
		/// <param name="contentOwner">file context</param>
		/// <param name="collectionID">a guid we assign to the entire download operation</param>
		/// <param name="filePaths">a collection of file /paths/ to be zipped and sent</param>
		/// <param name="device">a singular device to send the files to</param>
		public static void TransferFiles(
			ContentBelongsTo contentOwner,
			Guid collectionID, 
			string[] filePaths, 
			IDeviceTransceiver device)
		{
            TransferFiles(contentOwner, collectionID, filePaths, new IDeviceTransceiver[] { device });
		}

        /// <inheritdoc />
		public static void TransferFiles(
			ContentBelongsTo contentOwner,
			Guid collectionID, 
			string path, 
			IDeviceTransceiver device)
		{
            TransferFiles(contentOwner, collectionID, path, new IDeviceTransceiver[] { device });
		}

        /// <inheritdoc />
		public static void TransferFiles(
			ContentBelongsTo contentOwner, 
			Guid collectionID, 
			string[] filePaths, 
			IDeviceTransceiver[] devices)
		{
            TransferFiles(contentOwner, collectionID, filePaths, devices.Length, (idx_, msg_) =>
            {
                return devices[idx_].SendMessage(msg_);
            });
		}

        /// <inheritdoc />
		public static void TransferFiles(
			ContentBelongsTo contentOwner, 
			Guid collectionID, 
			string path, 
			IDeviceTransceiver[] devices)
		{
            TransferFiles(contentOwner, collectionID, path, devices.Length, (idx_, msg_) =>
            {
                return devices[idx_].SendMessage(msg_);
            });
		}

        /// <inheritdoc />
        public static void TransferFiles(
            ContentBelongsTo contentOwner, 
            Guid collectionID, 
            string path, 
            int deviceCount,
            Func<int, IDeviceMessage, bool> fnSendMessageToDevice)
        {
            // Throws if path is null. An empty folder still produces a zip that gets sent.
            if (path.Length == 0)
            {
                throw new ArgumentException("path argument is empty");
            }

            if (deviceCount < 0)
            {
                throw new ArgumentException("deviceCount is negative");
            }

            if (fnSendMessageToDevice == null)
            {
                throw new ArgumentNullException("callback function fnSendMessageToDevice is null");
            }

            if (deviceCount == 0)
            {
                log.Debug("Not attempting to transfer files because deviceCount is 0. This is normal if no student devices are connected");
                return;
            }

            using (MemoryStream archiveMemoryStream = new MemoryStream())
            {
                using (ZipFile zipFile = new ZipFile())
                {
                    zipFile.AddDirectory(path);
				    // DotNetZip writes this comment into the archive that is sent.
				    zipFile.Comment = "Insight Question bundle content  ";
				    zipFile.Save(archiveMemoryStream);
                }

                // Rewinding is needed because the save left the position at the end, and sending
                // would otherwise read nothing.
                archiveMemoryStream.Position = 0;

                SendToDevices(
                    contentOwner, 
                    Path.GetFileName(path) + ".zip", 
                    collectionID, 
                    archiveMemoryStream, 
                    deviceCount, 
                    fnSendMessageToDevice);
            }

        }



        /// <inheritdoc />
        public static void TransferFiles(
			ContentBelongsTo contentOwner,
			Guid collectionID, 
			string[] filePaths, 
			int deviceCount,
			Func<int, IDeviceMessage, bool> fnSendMessageToDevice)
		{
			if (filePaths.Length == 0)
			{
				throw new ArgumentException("filePaths array is empty");
			}

			if (deviceCount < 0)
			{
				throw new ArgumentException("deviceCount is negative");
			}

			if (fnSendMessageToDevice == null)
			{
				throw new ArgumentNullException("callback function fnSendMessageToDevice is null");
			}

			if (deviceCount == 0)
			{
				log.Debug("Not attempting to transfer files because deviceCount is 0. This is normal if no student devices are connected");
				return;
			}

	        log.Debug("[TransferFiles] Creating zip archive memory and zip output streams");
            using (MemoryStream archiveMemoryStream = new MemoryStream())
            {
                // The true argument keeps the memory stream open after the zip stream is disposed,
                // so it can still be sent.
                using (ZipOutputStream zipOut = new ZipOutputStream(archiveMemoryStream, true))
                {
                    zipOut.Comment = "Built by Insight360 on " + DateTime.Now;
                    foreach (string filePath in filePaths)
                    {
                        FileInfo fi = new FileInfo(filePath);
                        // One bad file stops the whole bundle before anything has been sent.
                        if (!fi.Exists)
                        {
                            throw new ArgumentException("archive input file does not exist", filePath);
                        }
                        if (fi.Length == 0)
                        {
                            throw new ArgumentException("archive input file is zero length", filePath);
                        }

                        // Entries use only the file name, so two paths with the same leaf name
                        // give duplicate entries.
                        zipOut.PutNextEntry(fi.Name);
                        // FileShare.ReadWrite lets files that another process has open still be
                        // read.
                        using (FileStream inputStream = System.IO.File.Open(filePath,FileMode.Open,FileAccess.Read,FileShare.ReadWrite))
                        {
                            byte[] buffer = new byte[2048];
                            int bytesRead;
                            while ((bytesRead = inputStream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                zipOut.Write(buffer, 0, bytesRead);
                            }
                        }
                    }
                }

                archiveMemoryStream.Position = 0;

                SendToDevices(
                    contentOwner, 
                    "content.war", 
                    collectionID, 
                    archiveMemoryStream, 
                    deviceCount, 
                    fnSendMessageToDevice);
            }
		}
        
        /// <summary>
		/// Zip a list of files passed as input and creates an output zip file.
		/// This zip is stored at outputFile location.
		/// </summary>
		/// <param name="filePaths">List of all source files included in zip file.</param>
		/// <param name="outputFile">Zip file path which will include all source files.</param>
		public static bool ZipFiles(
			string[] filePaths,
			string outputFile)
		{
            try
            {
                // FileMode.Create overwrites an existing output file.
                using (FileStream fs = new FileStream(outputFile, FileMode.Create))
                {
                    using (ZipOutputStream zipOut = new ZipOutputStream(fs, true))
                    {
                        zipOut.Comment = "Built by Insight360 on " + DateTime.Now;
                        foreach (string filePath in filePaths)
                        {
                            FileInfo fi = new FileInfo(filePath);
                            if (!fi.Exists)
                            {
                                throw new ArgumentException("archive input file does not exist", filePath);
                            }
                            if (fi.Length == 0)
                            {
                                throw new ArgumentException("archive input file is zero length", filePath);
                            }

                            zipOut.PutNextEntry(fi.Name);
                            using (FileStream inputStream = System.IO.File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                byte[] buffer = new byte[2048];
                                int bytesRead;
                                while ((bytesRead = inputStream.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    zipOut.Write(buffer, 0, bytesRead);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error, including a missing or empty input, is logged and reported as false
                // instead of thrown.
                log.Error("Unable to zip files", ex);
                return false;
            }
            return true;
		}


	}
}
