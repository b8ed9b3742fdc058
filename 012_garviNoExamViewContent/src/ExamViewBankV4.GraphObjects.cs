/*
 * Decodes one binary graph block into graph, axis and equation records by reading fixed-width
 * fields in sequence from a MemoryStream over the bytes. A 44-byte header (centre, minimum, graph
 * type, declared equation count, flags) is followed by two 104-byte axis records and a 12-byte
 * display record, so a complete header ends at offset 264. Equation records start at the fixed
 * offset 328 and are stepped through 1060 bytes at a time, after the declared count is clamped to
 * what the block can hold. Each record has an 80-byte common part and a payload whose layout
 * depends on the equation type; a picture record extends the step by the size of its embedded
 * bitmap.
 */
using System;
using System.IO;

namespace garviNo.ExamViewContent {
    public partial class ExamViewBankV4 : ExamViewContentContainer {
        /// <summary>
        /// GraphBlock must be non-null, because the MemoryStream constructor throws
        /// ArgumentNullException on null. Integers and doubles come from BitConverter, so they use
        /// the byte order of the running machine. Text fields are fixed-size byte slices handed to
        /// ConvertByteArrayToString. Position is the only cursor: every Read advances it, so each
        /// field depends on the exact byte count read before it. A block shorter than a field makes
        /// Read return fewer bytes. The buffer then keeps stale bytes from the previous read rather
        /// than raising an error.
        /// </summary>
        private void ParseEVGraphObject(byte[] GraphBlock)
        {
			// Holds the stream position of the current equation record's start. Only the picture
			// case uses it, first to find the bitmap that follows the record and then to find the
			// end of that bitmap.
			int tempOffset = 0;
			// Equation records begin here whatever the header parsing consumed. A full header ends
			// at 264, so the seek below skips 64 bytes that are never decoded.
			int equationOffset = 328;
			MemoryStream myByteStore = new MemoryStream(GraphBlock);
			// A one-element array whose single element receives the header and display fields one
			// at a time.
			WPGraphPtrW[] myGraph = new WPGraphPtrW[1];
			//0x00
			byte[] byteStore = new byte[8];
			// Each 8-byte read refills the same buffer, so it must be converted before the next
			// Read overwrites it.
			myByteStore.Read(byteStore, 0, 8);//08
			myGraph[0].centerX = ConvertByteArrayToString(byteStore);
			myByteStore.Read(byteStore, 0, 8);//#16
			myGraph[0].centerY = ConvertByteArrayToString(byteStore);
			myByteStore.Read(byteStore, 0, 8);//24
			myGraph[0].minX = ConvertByteArrayToString(byteStore);
			myByteStore.Read(byteStore, 0, 8);//32
			myGraph[0].minY = ConvertByteArrayToString(byteStore);
			// From here on the 4-byte buffer also takes 2-byte reads; those fill only its first
			// two bytes, and ToUInt16 looks only at those.
			byteStore = new byte[4];

			myByteStore.Read(byteStore, 0, 4);//36
			// These three 4-byte fields end the header at offset 44. numEquations is only a claim
			// from the data and is clamped further down before it sizes any array.
			myGraph[0].graphType = BitConverter.ToInt32(byteStore, 0);
			myByteStore.Read(byteStore, 0, 4);//40
			myGraph[0].numEquations = BitConverter.ToInt32(byteStore, 0);
			myByteStore.Read(byteStore, 0, 4);//#44
			myGraph[0].flags = BitConverter.ToInt32(byteStore, 0);

			//Parse
			//	WPGraphRec.graph.wpAxis[2]
			WPGraphAxisRecordW[] wpGraphAxis = new WPGraphAxisRecordW[2];
			// Each pass consumes 44 bytes of scalar fields, 56 bytes of font information and 4
			// bytes of tick flags, 104 in all. The two axes therefore span offsets 44 to 252.
			for (int axis=0;axis<2;++axis) {
				// The first 4 bytes of each axis record are read and dropped.
				myByteStore.Read(byteStore, 0, 4);//4
				byteStore = new byte[9];//13
				// The label takes 9 bytes; the 7 bytes read next are dropped, which puts
				// unitsPerTick at offset 20 within the axis record.
				myByteStore.Read(byteStore, 0, 9);
				wpGraphAxis[axis].label = ConvertByteArrayToString(byteStore);
				byteStore = new byte[7];//20
				myByteStore.Read(byteStore, 0, 7);
				byteStore = new byte[8];//28
				myByteStore.Read(byteStore, 0, 8);
				// Eight bytes are interpreted as an IEEE double in machine byte order, so this is
				// the only non-integer number in the axis record.
				wpGraphAxis[axis].unitsPerTick = BitConverter.ToDouble(byteStore, 0);
				// The buffer shrinks back to 4 bytes for the following Int32 fields; it is also
				// reused for the 2-byte font fields.
				byteStore = new byte[4];
				myByteStore.Read(byteStore, 0, 4);//32
				wpGraphAxis[axis].ticksPerInch = BitConverter.ToInt32(byteStore, 0);
				myByteStore.Read(byteStore, 0, 4);//36
				wpGraphAxis[axis].ticksPerLabel = BitConverter.ToInt32(byteStore, 0);
				myByteStore.Read(byteStore, 0, 4);//40
				wpGraphAxis[axis].axisWidth = BitConverter.ToInt32(byteStore, 0);
				myByteStore.Read(byteStore, 0, 4);//44
				wpGraphAxis[axis].axisColor = BitConverter.ToInt32(byteStore, 0);

				//Parse
				//	WPGraphRec.graph.wpAxis[axis].fontInfo
				myByteStore.Read(byteStore, 0, 2);
				wpGraphAxis[axis].fontInfo.dataMask = BitConverter.ToUInt16(byteStore, 0);
				byteStore = new byte[33];
				myByteStore.Read(byteStore, 0, 33);
				wpGraphAxis[axis].fontInfo.fontName = ConvertByteArrayToString(byteStore);
				// ReadByte returns -1 at the end of the stream, and Convert.ToByte(-1) throws
				// OverflowException, so a block truncated inside these three bytes stops the parse
				// with an exception.
				wpGraphAxis[axis].fontInfo.pitchAndFamily = Convert.ToByte(myByteStore.ReadByte());
				wpGraphAxis[axis].fontInfo.charSet = Convert.ToByte(myByteStore.ReadByte());
				wpGraphAxis[axis].fontInfo.outPrecision = Convert.ToByte(myByteStore.ReadByte());
				byteStore = new byte[4];
				myByteStore.Read(byteStore, 0, 4);
				wpGraphAxis[axis].fontInfo.textFace = BitConverter.ToUInt32(byteStore, 0);
				// These 2 bytes are skipped; the next Read overwrites all 4 buffer bytes, so
				// nothing from them reaches textMask.
				myByteStore.Read(byteStore, 0, 2);
				//Unknown (9)
				myByteStore.Read(byteStore, 0, 4);
				wpGraphAxis[axis].fontInfo.textMask = BitConverter.ToUInt32(byteStore, 0);
				// pointSize occupies 2 bytes in the axis font layout; the font layouts used by the
				// segment, polynomial and later cases give it a 4-byte slot instead.
				myByteStore.Read(byteStore, 0, 2);
				wpGraphAxis[axis].fontInfo.pointSize = BitConverter.ToUInt16(byteStore, 0);
				myByteStore.Read(byteStore, 0, 4);
				wpGraphAxis[axis].fontInfo.textColor = BitConverter.ToUInt32(byteStore, 0);
				// Two bytes dropped after the colour. This closes the 56-byte font block.
				myByteStore.Read(byteStore, 0, 2);
				//Unknown (17)
				myByteStore.Read(byteStore, 0, 2);
				// Any non-zero 16-bit value counts as true; only 0 gives false.
				wpGraphAxis[axis].showTickMarks = BitConverter.ToUInt16(byteStore, 0)>0;
				myByteStore.Read(byteStore, 0, 2);

				wpGraphAxis[axis].labelTickMarks = BitConverter.ToUInt16(byteStore, 0)>0;
			}	//end for (axis)
		
			//Parse
			//	WPGraphRec.graph.wpDisplay
			myByteStore.Read(byteStore, 0, 4);
			// The display record follows the second axis at offset 252 and ends at 264 after three
			// 4-byte fields.
			myGraph[0].display.backgroundColor = BitConverter.ToInt32(byteStore, 0);
			myByteStore.Read(byteStore, 0, 4);
			myGraph[0].display.backgroundPattern = BitConverter.ToInt32(byteStore, 0);
			myByteStore.Read(byteStore, 0, 4);
			myGraph[0].display.backgroundStyle = BitConverter.ToInt32(byteStore, 0);

			//A heuristic we can use is to assume that the rest of the data is equations.
			//	So we just walk through that, parsing out each as an equation as we go.
			//	Each equation record takes at least 1060 bytes, so the count cannot exceed what the block holds.
			int remainingBytes = GraphBlock.Length - equationOffset;
			// Counts only whole records. Example: a 3500-byte block
			// leaves 3172 bytes after offset 328; 3172 / 1060 = 2 with 1052 left over, so at most
			// 2 equations are read.
			int maxEquations = remainingBytes > 0 ? remainingBytes / 1060 : 0;
			// Clamps the declared count to the range 0..maxEquations. For example, a declared
			// count of -3 becomes 0, and a declared 5 with maxEquations 2 becomes 2. A negative or
			// inflated header value therefore cannot size the array below or beyond what the block
			// can back.
			myGraph[0].numEquations = Math.Min(Math.Max(myGraph[0].numEquations, 0), maxEquations);
			// Positions at the first equation record regardless of where header parsing stopped. A
			// header cut short by a small block still leaves equation parsing at a fixed start.
			myByteStore.Seek(equationOffset, SeekOrigin.Begin);   
			// Kept as long because it later takes Stream.Position, which is long, in the picture
			// case.
			long byteOffset = equationOffset;

			// With a clamped count of 0 the array is empty and the loop body never runs.
			WPGraphEquationRecordW[] wpGraphRecEquations = new WPGraphEquationRecordW[myGraph[0].numEquations];
			for (int nthEquation=0;nthEquation<myGraph[0].numEquations;++nthEquation)
			{
				//the mini-RecordEquation
				myByteStore.Seek(byteOffset, SeekOrigin.Begin);   
				// Cast to int because the picture case seeks relative to it. The value is the
				// record's start, 328 for the first record.
				tempOffset = (int)myByteStore.Position;
				byteStore = new byte[16];
				myByteStore.Read(byteStore, 0, 16);
				// The common part is 80 bytes: three 16-byte strings, seven 4-byte integers and
				// two 2-byte flags. Type-specific payloads start at record start + 80.
				wpGraphRecEquations[nthEquation].minDomain = ConvertByteArrayToString(byteStore);
				myByteStore.Read(byteStore, 0, 16);
				wpGraphRecEquations[nthEquation].maxDomain = ConvertByteArrayToString(byteStore);
				myByteStore.Read(byteStore, 0, 16);
				wpGraphRecEquations[nthEquation].condition = ConvertByteArrayToString(byteStore);
				// The 16-byte buffer is replaced because the following integers are read 4 bytes
				// at a time and converted from offset 0.
				byteStore = new byte[4];
				myByteStore.Read(byteStore, 0, 4);
				wpGraphRecEquations[nthEquation].equationType = BitConverter.ToInt32(byteStore, 0);
				myByteStore.Read(byteStore, 0, 4);
				wpGraphRecEquations[nthEquation].relation = BitConverter.ToInt32(byteStore, 0);
				myByteStore.Read(byteStore, 0, 4);
				wpGraphRecEquations[nthEquation].pattern = BitConverter.ToInt32(byteStore, 0);
				myByteStore.Read(byteStore, 0, 4);
				wpGraphRecEquations[nthEquation].color = BitConverter.ToInt32(byteStore, 0);
				myByteStore.Read(byteStore, 0, 4);
				wpGraphRecEquations[nthEquation].shade = BitConverter.ToInt32(byteStore, 0);
				myByteStore.Read(byteStore, 0, 4);
				wpGraphRecEquations[nthEquation].continuous = BitConverter.ToInt32(byteStore, 0);
				myByteStore.Read(byteStore, 0, 4);
				wpGraphRecEquations[nthEquation].drawingSpeed = BitConverter.ToInt32(byteStore, 0);
				byteStore = new byte[2];
				myByteStore.Read(byteStore, 0, 2);
				// Stored as raw 16-bit values rather than turned into booleans, unlike the tick
				// and shade flags elsewhere.
				wpGraphRecEquations[nthEquation].drawEquation = BitConverter.ToUInt16(byteStore, 0);
				myByteStore.Read(byteStore, 0, 2);
				wpGraphRecEquations[nthEquation].drawArrows = BitConverter.ToUInt16(byteStore, 0);

				// the next equation record follows this one
				byteOffset = byteOffset + 1060;

				// A type that matches no case reads no payload; the loop still moves on to
				// byteOffset for the next record.
				int type = wpGraphRecEquations[nthEquation].equationType;
				switch (type)
				{
					// The picture payload holds a size, a name and four placement strings. The
					// bitmap itself lies outside the 1060-byte record and is read after seeking
					// past the record.
					case GRAPH_EQ_PICTURE:
						byteStore = new byte[4];
						// The first 4 bytes are dropped and the second 4 become pictureSize, which
						// later sets how far the next record is pushed back.
						myByteStore.Read(byteStore, 0, 4);
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.picture.pictureSize = BitConverter.ToUInt32(byteStore, 0);
						// The name length is the constant EQ_EMBELL_FROWN, which is also used for
						// shape names and graph text.
						byteStore = new byte[EQ_EMBELL_FROWN];
						myByteStore.Read(byteStore, 0, EQ_EMBELL_FROWN);
						wpGraphRecEquations[nthEquation].info.picture.pictureName = ConvertByteArrayToString(byteStore);
						byteStore = new byte[16];
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.picture.xOffset = ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.picture.yOffset = ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.picture.width = ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.picture.height = ConvertByteArrayToString(byteStore);
						//Go to beginnning of picture bitmap object
						myByteStore.Seek(tempOffset, SeekOrigin.Begin);
						myByteStore.Seek(1060, SeekOrigin.Current);
						// tempOffset now marks the start of the bitmap data, the base from which
						// pictureSize is measured.
						tempOffset = (int)myByteStore.Position;   
						byteStore = new byte[4];
						// These reads follow the Windows BITMAPINFOHEADER layout: three 4-byte
						// fields, two 2-byte fields and six 4-byte fields, 40 bytes in all. The
						// pixel data that follows is not read.
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.picture.pDIB.biSize = BitConverter.ToUInt32(byteStore, 0);
						byteStore = new byte[4];
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.picture.pDIB.biWidth = BitConverter.ToInt32(byteStore, 0);
						byteStore = new byte[4];
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.picture.pDIB.biHeight = BitConverter.ToInt32(byteStore, 0);
						byteStore = new byte[2];
						myByteStore.Read(byteStore, 0, 2);
						wpGraphRecEquations[nthEquation].info.picture.pDIB.biPlanes = BitConverter.ToUInt16(byteStore, 0);
						byteStore = new byte[2];
						myByteStore.Read(byteStore, 0, 2);
						wpGraphRecEquations[nthEquation].info.picture.pDIB.biBitCount = BitConverter.ToUInt16(byteStore, 0);
						byteStore = new byte[4];
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.picture.pDIB.biCompression = BitConverter.ToUInt32(byteStore, 0);
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.picture.pDIB.biSizeImage = BitConverter.ToUInt32(byteStore, 0);
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.picture.pDIB.biXPelsPerMeter = BitConverter.ToInt32(byteStore, 0);
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.picture.pDIB.biYPelsPerMeter = BitConverter.ToInt32(byteStore, 0);
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.picture.pDIB.biClrUsed = BitConverter.ToUInt32(byteStore, 0);
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.picture.pDIB.biClrImportant = BitConverter.ToUInt32(byteStore, 0);
						//Go to end of picture bitmap object
						myByteStore.Seek(tempOffset, SeekOrigin.Begin);
						// pictureSize is a uint, so it widens to the long offset without becoming
						// negative.
						myByteStore.Seek(wpGraphRecEquations[nthEquation].info.picture.pictureSize, SeekOrigin.Current);
						// Overrides the fixed step set before the switch. The re-seek at the top
						// of the loop then starts the next record here.
						byteOffset = myByteStore.Position;   //update the for loop counter
						break;
					// Functions of x, y or r share one layout: a single expression string of
					// EQ_CODE_MIDDLEUPPERHORZBRACE bytes. Parametric equations use the same size
					// for each of their two expressions.
					case GRAPH_EQ_FUNCX:
					case GRAPH_EQ_FUNCY:
					case GRAPH_EQ_FUNCR:
						byteStore = new byte[EQ_CODE_MIDDLEUPPERHORZBRACE];
						myByteStore.Read(byteStore, 0, EQ_CODE_MIDDLEUPPERHORZBRACE);
						wpGraphRecEquations[nthEquation].info.function.f = ConvertByteArrayToString(byteStore);
						break;
					// The payload is a 4-byte subtype followed by the three strings a, h and k.
					case GRAPH_EQ_PARABOLA:
						byteStore = new byte[4];
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.parabola.type = BitConverter.ToInt32(byteStore, 0);
						// The buffer is 32 bytes, but each Read fills only its first 16. The upper
						// 16 bytes are never written and stay zero for all three conversions.
						byteStore = new byte[32];
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.parabola.a= ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.parabola.h= ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.parabola.k= ConvertByteArrayToString(byteStore);
						break;
					// The payload is a 4-byte subtype, then radius and centre strings, 52 bytes in
					// all.
					case GRAPH_EQ_CIRCLE:
						byteStore = new byte[4];
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.circle.type = BitConverter.ToInt32(byteStore, 0);
						byteStore = new byte[16];
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.circle.r = ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.circle.h = ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.circle.k = ConvertByteArrayToString(byteStore);
						break;
					// The payload is a 4-byte subtype and four 16-byte strings (a, b, h, k), 68
					// bytes. The hyperbola case below uses the same layout.
					case GRAPH_EQ_ELLIPSE:
						byteStore = new byte[4];
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.ellipse.type = BitConverter.ToInt32(byteStore, 0);
						byteStore = new byte[16];
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.ellipse.a = ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.ellipse.b = ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.ellipse.h = ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.ellipse.k = ConvertByteArrayToString(byteStore);
						break;
					case GRAPH_EQ_HYPERBOLA:
						byteStore = new byte[4];
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.hyperbola.type = BitConverter.ToInt32(byteStore, 0);
						byteStore = new byte[16];
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.hyperbola.a = ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.hyperbola.b = ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.hyperbola.h = ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.hyperbola.k = ConvertByteArrayToString(byteStore);
						break;
					// Plain points and line points share one layout: three strings, three 4-byte
					// styles and a 56-byte font block, 116 bytes.
					case GRAPH_EQ_POINT://fall thru
					case GRAPH_EQ_LINEPOINT://fall thru
						byteStore = new byte[16];
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.point.x = ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.point.y = ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.point.labelText = ConvertByteArrayToString(byteStore);
						byteStore = new byte[4];
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.point.pointStyle = BitConverter.ToInt32(byteStore, 0);
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.point.labelStyle = BitConverter.ToInt32(byteStore, 0);
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.point.labelPosition = BitConverter.ToInt32(byteStore, 0);
						byteStore = new byte[2];
						//Parse
						//	WPGraphRec.graph.info.expoint.fontInfo
						myByteStore.Read(byteStore, 0, 2);
						wpGraphRecEquations[nthEquation].info.point.fontInfo.dataMask = BitConverter.ToUInt16(byteStore, 0);
						byteStore = new byte[33];
						myByteStore.Read(byteStore, 0, 33);
						wpGraphRecEquations[nthEquation].info.point.fontInfo.fontName = ConvertByteArrayToString(byteStore);
						wpGraphRecEquations[nthEquation].info.point.fontInfo.pitchAndFamily = Convert.ToByte(myByteStore.ReadByte());
						wpGraphRecEquations[nthEquation].info.point.fontInfo.charSet = Convert.ToByte(myByteStore.ReadByte());
						wpGraphRecEquations[nthEquation].info.point.fontInfo.outPrecision = Convert.ToByte(myByteStore.ReadByte());
						byteStore = new byte[4];
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.point.fontInfo.textFace = BitConverter.ToUInt32(byteStore, 0);
						// Two bytes dropped; the following 4-byte Read fills the whole buffer, so
						// they do not affect textMask.
						myByteStore.Read(byteStore, 0, 2);
						//Unknown (9)
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.point.fontInfo.textMask = BitConverter.ToUInt32(byteStore, 0);
						// pointSize is read as 2 bytes here, matching the axis font layout.
						byteStore = new byte[2];
						myByteStore.Read(byteStore, 0, 2);
						wpGraphRecEquations[nthEquation].info.point.fontInfo.pointSize = BitConverter.ToUInt16(byteStore, 0);
						byteStore = new byte[4];
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.point.fontInfo.textColor = BitConverter.ToUInt32(byteStore, 0);
						// The final two dropped bytes close the 56-byte font block.
						byteStore = new byte[2];
						myByteStore.Read(byteStore, 0, 2);
						//Unknown (17)
						break;
					case GRAPH_EQ_SEGMENT://fall thru
					case GRAPH_EQ_LINESEGMENT:
						// A segment stores two endpoint records back to back, each with its own
						// label and font.
						wpGraphRecEquations[nthEquation].info.segment.point = new WPGraphEqPointRecordW[2];

						// Each endpoint takes 48 bytes of strings, 12 bytes of styles and a
						// 58-byte font block, so the pair spans 236 bytes.
						for (int ntheq = 0; ntheq < 2; ++ntheq)
						{
							byteStore = new byte[16];
							myByteStore.Read(byteStore, 0, 16);
							wpGraphRecEquations[nthEquation].info.segment.point[ntheq].x = ConvertByteArrayToString(byteStore);
							myByteStore.Read(byteStore, 0, 16);
							wpGraphRecEquations[nthEquation].info.segment.point[ntheq].y = ConvertByteArrayToString(byteStore);
							myByteStore.Read(byteStore, 0, 16);
							wpGraphRecEquations[nthEquation].info.segment.point[ntheq].labelText = ConvertByteArrayToString(byteStore);
							byteStore = new byte[4];
							myByteStore.Read(byteStore, 0, 4);
							wpGraphRecEquations[nthEquation].info.segment.point[ntheq].pointStyle = BitConverter.ToInt32(byteStore, 0);
							myByteStore.Read(byteStore, 0, 4);
							wpGraphRecEquations[nthEquation].info.segment.point[ntheq].labelStyle = BitConverter.ToInt32(byteStore, 0);
							myByteStore.Read(byteStore, 0, 4);
							wpGraphRecEquations[nthEquation].info.segment.point[ntheq].labelPosition = BitConverter.ToInt32(byteStore, 0);
							byteStore = new byte[2];
							//Parse
							//	WPGraphRec.graph.info.expoint.fontInfo
							myByteStore.Read(byteStore, 0, 2);
							wpGraphRecEquations[nthEquation].info.segment.point[ntheq].fontInfo.dataMask = BitConverter.ToUInt16(byteStore, 0);
							byteStore = new byte[33];
							myByteStore.Read(byteStore, 0, 33);
							wpGraphRecEquations[nthEquation].info.segment.point[ntheq].fontInfo.fontName = ConvertByteArrayToString(byteStore);
							wpGraphRecEquations[nthEquation].info.segment.point[ntheq].fontInfo.pitchAndFamily = Convert.ToByte(myByteStore.ReadByte());
							wpGraphRecEquations[nthEquation].info.segment.point[ntheq].fontInfo.charSet = Convert.ToByte(myByteStore.ReadByte());
							wpGraphRecEquations[nthEquation].info.segment.point[ntheq].fontInfo.outPrecision = Convert.ToByte(myByteStore.ReadByte());
							byteStore = new byte[4];
							myByteStore.Read(byteStore, 0, 4);
							wpGraphRecEquations[nthEquation].info.segment.point[ntheq].fontInfo.textFace = BitConverter.ToUInt32(byteStore, 0);
							myByteStore.Read(byteStore, 0, 2);
							//Unknown (9)
							myByteStore.Read(byteStore, 0, 4);
							wpGraphRecEquations[nthEquation].info.segment.point[ntheq].fontInfo.textMask = BitConverter.ToUInt32(byteStore, 0);
							// pointSize occupies a 4-byte slot in this layout; ToUInt16 keeps only
							// the first two bytes. The segment, polynomial, text, pie chart, polar
							// point, ray and vector fonts are all 58 bytes long because of this.
							myByteStore.Read(byteStore, 0, 4);
							wpGraphRecEquations[nthEquation].info.segment.point[ntheq].fontInfo.pointSize = BitConverter.ToUInt16(byteStore, 0);
							myByteStore.Read(byteStore, 0, 4);
							wpGraphRecEquations[nthEquation].info.segment.point[ntheq].fontInfo.textColor = BitConverter.ToUInt32(byteStore, 0);
							myByteStore.Read(byteStore, 0, 2);
							//Unknown (17)
						}
						break;
					// The payload is a 4-byte subtype, three 16-byte strings and two point records
					// laid out like the segment endpoints.
					case GRAPH_EQ_POLYNOMIAL:
						byteStore = new byte[4];
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.polynomial.type = BitConverter.ToInt32(byteStore, 0);
						byteStore = new byte[16];
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.polynomial.scaleFactor= ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.polynomial.verticalShift= ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.polynomial.slopeAtZero= ConvertByteArrayToString(byteStore);

						// A fixed count of two points is read; no count comes from the data.
						wpGraphRecEquations[nthEquation].info.polynomial.point = new WPGraphEqPointRecordW[2];
						for (int polyindex=0;polyindex<2;++polyindex)
						{
							byteStore = new byte[16];
							myByteStore.Read(byteStore, 0, 16);
							wpGraphRecEquations[nthEquation].info.polynomial.point[polyindex].x = ConvertByteArrayToString(byteStore);
							myByteStore.Read(byteStore, 0, 16);
							wpGraphRecEquations[nthEquation].info.polynomial.point[polyindex].y = ConvertByteArrayToString(byteStore);
							myByteStore.Read(byteStore, 0, 16);
							wpGraphRecEquations[nthEquation].info.polynomial.point[polyindex].labelText = ConvertByteArrayToString(byteStore);
							byteStore = new byte[4];
							myByteStore.Read(byteStore, 0, 4);
							wpGraphRecEquations[nthEquation].info.polynomial.point[polyindex].pointStyle = BitConverter.ToInt32(byteStore, 0);
							myByteStore.Read(byteStore, 0, 4);
							wpGraphRecEquations[nthEquation].info.polynomial.point[polyindex].labelStyle = BitConverter.ToInt32(byteStore, 0);
							myByteStore.Read(byteStore, 0, 4);
							wpGraphRecEquations[nthEquation].info.polynomial.point[polyindex].labelPosition = BitConverter.ToInt32(byteStore, 0);
							byteStore = new byte[2];
							//Parse
							//	WPGraphRec.graph.info.expoint.fontInfo
							myByteStore.Read(byteStore, 0, 2);
							wpGraphRecEquations[nthEquation].info.polynomial.point[polyindex].fontInfo.dataMask = BitConverter.ToUInt16(byteStore, 0);
							byteStore = new byte[33];
							myByteStore.Read(byteStore, 0, 33);
							wpGraphRecEquations[nthEquation].info.polynomial.point[polyindex].fontInfo.fontName = ConvertByteArrayToString(byteStore);
							wpGraphRecEquations[nthEquation].info.polynomial.point[polyindex].fontInfo.pitchAndFamily = Convert.ToByte(myByteStore.ReadByte());
							wpGraphRecEquations[nthEquation].info.polynomial.point[polyindex].fontInfo.charSet = Convert.ToByte(myByteStore.ReadByte());
							wpGraphRecEquations[nthEquation].info.polynomial.point[polyindex].fontInfo.outPrecision = Convert.ToByte(myByteStore.ReadByte());
							byteStore = new byte[4];
							myByteStore.Read(byteStore, 0, 4);
							wpGraphRecEquations[nthEquation].info.polynomial.point[polyindex].fontInfo.textFace = BitConverter.ToUInt32(byteStore, 0);
							myByteStore.Read(byteStore, 0, 2);
							//Unknown (9)
							myByteStore.Read(byteStore, 0, 4);
							wpGraphRecEquations[nthEquation].info.polynomial.point[polyindex].fontInfo.textMask = BitConverter.ToUInt32(byteStore, 0);
							myByteStore.Read(byteStore, 0, 4);
							wpGraphRecEquations[nthEquation].info.polynomial.point[polyindex].fontInfo.pointSize = BitConverter.ToUInt16(byteStore, 0);
							myByteStore.Read(byteStore, 0, 4);
							wpGraphRecEquations[nthEquation].info.polynomial.point[polyindex].fontInfo.textColor = BitConverter.ToUInt32(byteStore, 0);
							myByteStore.Read(byteStore, 0, 2);
							//Unknown (17)
						}
						break;
					// The payload is two expression strings of equal length, f and then g.
					case GRAPH_EQ_PARAMETRIC:
						byteStore = new byte[EQ_CODE_MIDDLEUPPERHORZBRACE];
						myByteStore.Read(byteStore, 0, EQ_CODE_MIDDLEUPPERHORZBRACE);
						wpGraphRecEquations[nthEquation].info.parametric.f = ConvertByteArrayToString(byteStore);
						byteStore = new byte[EQ_CODE_MIDDLEUPPERHORZBRACE];
						myByteStore.Read(byteStore, 0, EQ_CODE_MIDDLEUPPERHORZBRACE);
						wpGraphRecEquations[nthEquation].info.parametric.g = ConvertByteArrayToString(byteStore);
						break;
					// The payload is five 16-byte strings and a 4-byte shade flag, 84 bytes.
					case GRAPH_EQ_NORMALCURVE:
						byteStore = new byte[16];
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.normal.mean= ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.normal.standardDeviation= ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.normal.shadeMin= ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.normal.shadeMax= ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.normal.scale= ConvertByteArrayToString(byteStore);
						byteStore = new byte[4];
						myByteStore.Read(byteStore, 0, 4);
						// Only strictly positive values give true, so a negative stored value
						// reads as no shading.
						wpGraphRecEquations[nthEquation].info.normal.shade = (BitConverter.ToInt32(byteStore, 0) > 0);
						break;
					// The payload is a name of EQ_EMBELL_FROWN bytes, then offset and size
					// strings. This is the same placement set that pictures carry after their
					// name.
					case GRAPH_EQ_SHAPE:
						byteStore = new byte[EQ_EMBELL_FROWN];
						myByteStore.Read(byteStore, 0, EQ_EMBELL_FROWN);
						wpGraphRecEquations[nthEquation].info.shape.shapeName= ConvertByteArrayToString(byteStore);
						byteStore = new byte[16];
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.shape.xOffset= ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.shape.yOffset= ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.shape.width= ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.shape.height= ConvertByteArrayToString(byteStore);
						break;
					case GRAPH_EQ_TEXT:
						// Two bytes come before the text and are dropped.
						byteStore = new byte[2];
						myByteStore.Read(byteStore, 0, 2);
						byteStore = new byte[EQ_EMBELL_FROWN];
						myByteStore.Read(byteStore, 0, EQ_EMBELL_FROWN);
						// The text length is the constant EQ_EMBELL_FROWN, the same as for picture
						// and shape names.
						wpGraphRecEquations[nthEquation].info.text.text= ConvertByteArrayToString(byteStore);
						byteStore = new byte[2];
						myByteStore.Read(byteStore, 0, 2);
						wpGraphRecEquations[nthEquation].info.text.fontInfo.dataMask = BitConverter.ToUInt16(byteStore, 0);
						byteStore = new byte[33];
						myByteStore.Read(byteStore, 0, 33);
						wpGraphRecEquations[nthEquation].info.text.fontInfo.fontName = ConvertByteArrayToString(byteStore);
						wpGraphRecEquations[nthEquation].info.text.fontInfo.pitchAndFamily = Convert.ToByte(myByteStore.ReadByte());
						wpGraphRecEquations[nthEquation].info.text.fontInfo.charSet = Convert.ToByte(myByteStore.ReadByte());
						wpGraphRecEquations[nthEquation].info.text.fontInfo.outPrecision = Convert.ToByte(myByteStore.ReadByte());
						byteStore = new byte[4];
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.text.fontInfo.textFace = BitConverter.ToUInt32(byteStore, 0);
						myByteStore.Read(byteStore, 0, 2);
						//Unknown (9)
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.text.fontInfo.textMask = BitConverter.ToUInt32(byteStore, 0);
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.text.fontInfo.pointSize = BitConverter.ToUInt16(byteStore, 0);
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.text.fontInfo.textColor = BitConverter.ToUInt32(byteStore, 0);
						byteStore = new byte[2];
						myByteStore.Read(byteStore, 0, 2);
						//Unknown (17)
						byteStore = new byte[16];
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.text.centerX= ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.text.centerY= ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.text.rotation= ConvertByteArrayToString(byteStore);
						break;
					// The payload is seven 16-byte strings, a 4-byte direction, a 58-byte font and
					// twelve 64-byte slices: 942 bytes. Adding the 80-byte common part gives 1022,
					// which still fits inside the 1060-byte step.
					case GRAPH_EQ_PIECHART:
						byteStore = new byte[16];
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.piechart.xOffset= ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.piechart.yOffset= ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.piechart.width= ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.piechart.height= ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.piechart.startAngle= ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.piechart.pieHeight= ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.piechart.gap= ConvertByteArrayToString(byteStore);
						byteStore = new byte[4];
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.piechart.direction = BitConverter.ToInt32(byteStore, 0);

						byteStore = new byte[2];
						myByteStore.Read(byteStore, 0, 2);
						wpGraphRecEquations[nthEquation].info.piechart.fontInfo.dataMask = BitConverter.ToUInt16(byteStore, 0);
						byteStore = new byte[33];
						myByteStore.Read(byteStore, 0, 33);
						wpGraphRecEquations[nthEquation].info.piechart.fontInfo.fontName = ConvertByteArrayToString(byteStore);
						wpGraphRecEquations[nthEquation].info.piechart.fontInfo.pitchAndFamily = Convert.ToByte(myByteStore.ReadByte());
						wpGraphRecEquations[nthEquation].info.piechart.fontInfo.charSet = Convert.ToByte(myByteStore.ReadByte());
						wpGraphRecEquations[nthEquation].info.piechart.fontInfo.outPrecision = Convert.ToByte(myByteStore.ReadByte());
						byteStore = new byte[4];
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.piechart.fontInfo.textFace = BitConverter.ToUInt32(byteStore, 0);
						myByteStore.Read(byteStore, 0, 2);
						//Unknown (9)
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.piechart.fontInfo.textMask = BitConverter.ToUInt32(byteStore, 0);
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.piechart.fontInfo.pointSize = BitConverter.ToUInt16(byteStore, 0);
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.piechart.fontInfo.textColor = BitConverter.ToUInt32(byteStore, 0);
						byteStore = new byte[2];
						myByteStore.Read(byteStore, 0, 2);
						//Unknown (17)

						//12 slices
						wpGraphRecEquations[nthEquation].info.piechart.slice = new WPGraphEqPieSliceRecordW[12];
						for (int pieslice=0;pieslice<12;++pieslice)
						{
							// Each slice takes 48 bytes of strings and 16 bytes of line and face
							// settings.
							byteStore = new byte[16];
							myByteStore.Read(byteStore, 0, 16);
							wpGraphRecEquations[nthEquation].info.piechart.slice[pieslice].degree = ConvertByteArrayToString(byteStore);
							myByteStore.Read(byteStore, 0, 16);
							wpGraphRecEquations[nthEquation].info.piechart.slice[pieslice].label = ConvertByteArrayToString(byteStore);
							myByteStore.Read(byteStore, 0, 16);
							wpGraphRecEquations[nthEquation].info.piechart.slice[pieslice].explodeDistance = ConvertByteArrayToString(byteStore);
							byteStore = new byte[4];
							myByteStore.Read(byteStore, 0, 4);
							wpGraphRecEquations[nthEquation].info.piechart.slice[pieslice].linePattern = BitConverter.ToInt32(byteStore, 0);
							myByteStore.Read(byteStore, 0, 4);
							wpGraphRecEquations[nthEquation].info.piechart.slice[pieslice].lineColor = BitConverter.ToInt32(byteStore, 0);
							myByteStore.Read(byteStore, 0, 4);
							wpGraphRecEquations[nthEquation].info.piechart.slice[pieslice].faceShade = BitConverter.ToInt32(byteStore, 0);
							myByteStore.Read(byteStore, 0, 4);
							// faceColor is unsigned while the other slice colours and styles are
							// signed.
							wpGraphRecEquations[nthEquation].info.piechart.slice[pieslice].faceColor = BitConverter.ToUInt32(byteStore, 0);
						}
						break;
					case GRAPH_EQ_COMPOUND:
						// One flag per entry, EQ_CODE_LEFTUPPERHORZBRACE entries in all, each
						// stored as a 4-byte integer.
						wpGraphRecEquations[nthEquation].info.compound.includeEquation = new bool[EQ_CODE_LEFTUPPERHORZBRACE];
						byteStore = new byte[4];
						for (int comp=0;comp<EQ_CODE_LEFTUPPERHORZBRACE;++comp)
						{
							myByteStore.Read(byteStore, 0, 4);
							// Only strictly positive values mark an equation as included.
							wpGraphRecEquations[nthEquation].info.compound.includeEquation[comp] = BitConverter.ToInt32(byteStore, 0)>0;
						}
						break;
					// A point given by r and theta rather than x and y, followed by the same
					// styles and a 58-byte font block.
					case GRAPH_EQ_POINTTHETA:
						byteStore = new byte[16];
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.pointTheta.r= ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.pointTheta.theta= ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.pointTheta.labelText= ConvertByteArrayToString(byteStore);
						byteStore = new byte[4];
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.pointTheta.pointStyle = BitConverter.ToInt32(byteStore, 0);
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.pointTheta.labelStyle = BitConverter.ToInt32(byteStore, 0);
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.pointTheta.labelPosition = BitConverter.ToInt32(byteStore, 0);

						//Parse
						//	WPGraphRec.graph.info.pointPolar.fontInfo
						byteStore = new byte[2];
						myByteStore.Read(byteStore, 0, 2);
						wpGraphRecEquations[nthEquation].info.pointTheta.fontInfo.dataMask = BitConverter.ToUInt16(byteStore, 0);
						byteStore = new byte[33];
						myByteStore.Read(byteStore, 0, 33);
						wpGraphRecEquations[nthEquation].info.pointTheta.fontInfo.fontName = ConvertByteArrayToString(byteStore);
						wpGraphRecEquations[nthEquation].info.pointTheta.fontInfo.pitchAndFamily = Convert.ToByte(myByteStore.ReadByte());
						wpGraphRecEquations[nthEquation].info.pointTheta.fontInfo.charSet = Convert.ToByte(myByteStore.ReadByte());
						wpGraphRecEquations[nthEquation].info.pointTheta.fontInfo.outPrecision = Convert.ToByte(myByteStore.ReadByte());
						byteStore = new byte[4];
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.pointTheta.fontInfo.textFace = BitConverter.ToUInt32(byteStore, 0);
						myByteStore.Read(byteStore, 0, 2);
						//Unknown (9)
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.pointTheta.fontInfo.textMask = BitConverter.ToUInt32(byteStore, 0);
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.pointTheta.fontInfo.pointSize = BitConverter.ToUInt16(byteStore, 0);
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.pointTheta.fontInfo.textColor = BitConverter.ToUInt32(byteStore, 0);
						byteStore = new byte[2];
						myByteStore.Read(byteStore, 0, 2);
						//Unknown (17)
						break;
					// The payload is a 4-byte subtype, then one endpoint record with a label,
					// styles and font.
					case GRAPH_EQ_RAY:
						byteStore = new byte[4];
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.ray.type = BitConverter.ToInt32(byteStore, 0);
						byteStore = new byte[16];
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.ray.endPoint.x = ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.ray.endPoint.y = ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.ray.endPoint.labelText = ConvertByteArrayToString(byteStore);
						byteStore = new byte[4];
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.ray.endPoint.pointStyle = BitConverter.ToInt32(byteStore, 0);
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.ray.endPoint.labelStyle = BitConverter.ToInt32(byteStore, 0);
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.ray.endPoint.labelPosition = BitConverter.ToInt32(byteStore, 0);

						//Parse
						//	WPGraphRec.graph.info.ray.pt.fontInfo
						byteStore = new byte[2];
						myByteStore.Read(byteStore, 0, 2);
						wpGraphRecEquations[nthEquation].info.ray.endPoint.fontInfo.dataMask = BitConverter.ToUInt16(byteStore, 0);
						byteStore = new byte[33];
						myByteStore.Read(byteStore, 0, 33);
						wpGraphRecEquations[nthEquation].info.ray.endPoint.fontInfo.fontName = ConvertByteArrayToString(byteStore);
						wpGraphRecEquations[nthEquation].info.ray.endPoint.fontInfo.pitchAndFamily = Convert.ToByte(myByteStore.ReadByte());
						wpGraphRecEquations[nthEquation].info.ray.endPoint.fontInfo.charSet = Convert.ToByte(myByteStore.ReadByte());
						wpGraphRecEquations[nthEquation].info.ray.endPoint.fontInfo.outPrecision = Convert.ToByte(myByteStore.ReadByte());
						byteStore = new byte[4];
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.ray.endPoint.fontInfo.textFace = BitConverter.ToUInt32(byteStore, 0);
						myByteStore.Read(byteStore, 0, 2);
						//Unknown (9)
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.ray.endPoint.fontInfo.textMask = BitConverter.ToUInt32(byteStore, 0);
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.ray.endPoint.fontInfo.pointSize = BitConverter.ToUInt16(byteStore, 0);
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.ray.endPoint.fontInfo.textColor = BitConverter.ToUInt32(byteStore, 0);
						byteStore = new byte[2];
						myByteStore.Read(byteStore, 0, 2);
						//Unknown (17)
						break;

					// The payload is five 16-byte statistics strings and a 4-byte point style.
					case GRAPH_EQ_BOXWHISKER:
						byteStore = new byte[16];
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.boxWhisker.lowerExtreme = ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.boxWhisker.lowerQuartile = ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.boxWhisker.median = ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.boxWhisker.upperQuartile = ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.boxWhisker.upperExtreme = ConvertByteArrayToString(byteStore);
						// This 4-byte Read goes into the still-16-byte buffer; ToInt32 takes only
						// its first four bytes, so the stale remainder is not used.
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.boxWhisker.pointStyle = BitConverter.ToInt32(byteStore, 0);
						break;
					
					// The start, end and label are read as 16-byte strings, followed by a 58-byte
					// font block; no style integers come between them.
					case GRAPH_EQ_VECTOR:
						byteStore = new byte[16];
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.vector.startValue = ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.vector.endValue = ConvertByteArrayToString(byteStore);
						myByteStore.Read(byteStore, 0, 16);
						wpGraphRecEquations[nthEquation].info.vector.labelText= ConvertByteArrayToString(byteStore);
						
						byteStore = new byte[2];
						myByteStore.Read(byteStore, 0, 2);
						wpGraphRecEquations[nthEquation].info.vector.fontInfo.dataMask = BitConverter.ToUInt16(byteStore, 0);
						byteStore = new byte[33];
						myByteStore.Read(byteStore, 0, 33);
						wpGraphRecEquations[nthEquation].info.vector.fontInfo.fontName = ConvertByteArrayToString(byteStore);
						wpGraphRecEquations[nthEquation].info.vector.fontInfo.pitchAndFamily = Convert.ToByte(myByteStore.ReadByte());
						wpGraphRecEquations[nthEquation].info.vector.fontInfo.charSet = Convert.ToByte(myByteStore.ReadByte());
						wpGraphRecEquations[nthEquation].info.vector.fontInfo.outPrecision = Convert.ToByte(myByteStore.ReadByte());
						byteStore = new byte[4];
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.vector.fontInfo.textFace = BitConverter.ToUInt32(byteStore, 0);
						myByteStore.Read(byteStore, 0, 2);
						//Unknown (9)
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.vector.fontInfo.textMask = BitConverter.ToUInt32(byteStore, 0);
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.vector.fontInfo.pointSize = BitConverter.ToUInt16(byteStore, 0);
						myByteStore.Read(byteStore, 0, 4);
						wpGraphRecEquations[nthEquation].info.vector.fontInfo.textColor = BitConverter.ToUInt32(byteStore, 0);
						byteStore = new byte[2];
						myByteStore.Read(byteStore, 0, 2);
						//Unknown (17)
						break;
				}
			}
        }

    }
}
