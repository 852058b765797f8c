/*
 * Loads BVH motion-capture files into a list of named motions and samples them at arbitrary times.
 * Openmocap finds a motion by name or creates it with makeMocapID, which reads only the Frames
 * count to size the frame array; addData then parses the file, filling the shared bvhjoint table
 * from HIERARCHY and writing each MOTION frame into node slots chosen by joint name. getMotiondata
 * blends two neighbouring frames for a time in seconds. An entry's index in mocapdb is the id the
 * other methods take.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Globalization;
using System.Xml.Serialization;


/// <summary>
/// モーションデータベース管理用クラス
/// </summary>
public class mocapDb
{
    /// <summary>
    /// Name that getMocapID compares; opening an existing name again reloads into this entry.
    /// </summary>
    public string mocapname;    //identifier
    public int     m_NumberOfNode;
    public int     m_FrameCount;  //長さ
    /// <summary>
    /// Seconds per frame from the "Frame Time:" line, e.g. 0.0333 for a 30 fps file; getTotaltime
    /// multiplies by it and getMotiondata divides by it.
    /// </summary>
    public float   m_FrameTime;    //何fpsで記述しているか
    /// <summary>
    /// Holds one pose per frame; its length comes from the Frames line read in makeMocapID, and
    /// grows in addData when the motion is opened again from a longer file.
    /// </summary>
    public ManData[]  m_pData;    //記録データ(本来は配列長さで管理が必要)   
}

public class TMocap : MonoBehaviour{
	/// <summary>
	/// Entries are mocapDb and their position is the motion id; numMocap must stay equal to the
	/// count because the lookups loop up to numMocap.
	/// </summary>
	public ArrayList mocapdb;		//モーションDB用ArrayList   
	int numMocap;
	
	float timer1;
	
	/// <summary>
	/// Scratch joint table shared by all loads: each addData overwrites it for its own file, joints
	/// in file order, up to 50.
	/// </summary>
	BvhJoint[] bvhjoint;

	void Awake() {
		initialize();
	}
	void Start () {
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	public void initialize()
	{
		mocapdb = new ArrayList();
		
		numMocap=0;
		
		// Node作成
		bvhjoint=new BvhJoint[50];		
		// BvhJoint is a struct, so the 50 elements already exist; each only needs a channel array,
		// sized 6 because a BVH joint has at most six channels.
		for (int i=0;i<50;i++){
			bvhjoint[i].channels= new int[6];
		}	
	}

	/// <summary>
	/// クリア
	/// </summary>
	public void deleteAllMocap()
	{
		for (int i=0;i<numMocap;i++){
			mocapdb[i]=null;
		}
		mocapdb.Clear();
		numMocap=0;
	}
	
	
	//データベースに登録
	//返り値：　データ登録ID
	public int Openmocap(string motion, string filename)
	{
		int id;
					
		// An existing name is reused, so the new file's frames overwrite that motion's data under
		// the same id.
		id=getMocapID(motion);
		
		//同じ名前があったら、今回指定した名前を上書きする。	
		if (id == -1){
			//データがない場合、生成。	
			id=makeMocapID(motion,filename);
			if (id==-1){ //失敗したら-1返す。		
				return -1;
			}
		}
		
		int k=addData(id,filename);
		return k == -1 ? -1 : id;
	}
	
	//モーションのidを取得
	//返り値：　データ登録ID
	public int getMocapID(string tname)
	{
		for (int i=0;i<numMocap;i++){
				if (((mocapDb)mocapdb[i]).mocapname==tname){
					return i;		
				}
		}
		return -1;
	}
	
	public int getFrameCount( int id ) {
		return ((mocapDb)mocapdb[id]).m_FrameCount;
	}
	/*  total time must be calclated
	 * from must be more than 0.
	 * to musto be small or equal to frame count
	 */ 
	public float getTotaltime( int id,int from,int to) {
		int l_from;
		if(from<0){
			l_from=0;
		}else if(from>= ((mocapDb)mocapdb[id]).m_FrameCount-1){
			l_from = ((mocapDb)mocapdb[id]).m_FrameCount-1;
		}else{
			l_from=from;
		}
		int l_to;
		if(to<0){
			l_to=((mocapDb)mocapdb[id]).m_FrameCount-1;
		}else if(to>= ((mocapDb)mocapdb[id]).m_FrameCount-1){
			l_to = ((mocapDb)mocapdb[id]).m_FrameCount-1;
		}else{
			l_to=to;
		}
		int l_rangecount; 
		if(l_from<l_to){
			l_rangecount=l_to-l_from+1;
		}else{
			l_rangecount=1;
		}
		return l_rangecount * ( ((mocapDb)mocapdb[id]).m_FrameTime);
	}
	public int  makeMocapID(string tname,string filename)
	{
		mocapDb p;
		int num = 0;
		
		//-------fill in header
		string bvhFilePath =  Application.dataPath + "/Resources/"+filename;
		if (!string.IsNullOrEmpty(TFilePath.datasearchpath) && File.Exists(Path.Combine(TFilePath.datasearchpath, filename))) { bvhFilePath = Path.Combine(TFilePath.datasearchpath, filename); }
		string Bvh;
		if (System.IO.File.Exists(bvhFilePath)) {
			Bvh = System.IO.File.ReadAllText(bvhFilePath);//　bvhファイル読み込み
		}
		else {
			TextAsset LogDataAsset = Resources.Load(filename) as TextAsset;//　bvhファイル読み込み
			if (LogDataAsset == null) {
				return -1; //fail
			}
			Bvh = LogDataAsset.text;
		}
		
		string[] LogLines = Bvh.Split('\n');//Lineは行の情報
		string work;


		foreach (string linestr in LogLines) {
			
			if (linestr.IndexOf("Frames:") != -1) {
				// Substring(7) drops "Frames:" when it starts the line, and int.Parse accepts the
				// spaces left around the number, so "Frames: 120" gives 120. Without such a line
				// num stays 0 and the frame array is empty.
				work =linestr.Substring(7);
				work.Trim();
				num =int.Parse(work);
				break;
			}
		}
		//---------end of header
		p = new mocapDb();

		p.mocapname=tname;
		p.m_NumberOfNode=0;
		p.m_FrameCount=0;
		p.m_FrameTime=0.0f;
		p.m_pData = new ManData[num];
		for (int i=0;i<num;i++){
			p.m_pData[i].node = new Node[50];
		}	
		mocapdb.Add(p);
		
		num=numMocap;
		numMocap++;
		return num;
	}

	//bvhファイル用
	public int addData(int id, string filename)
	{
		string bvhFilePath =  Application.dataPath + "/Resources/"+filename;
		if (!string.IsNullOrEmpty(TFilePath.datasearchpath) && File.Exists(Path.Combine(TFilePath.datasearchpath, filename))) { bvhFilePath = Path.Combine(TFilePath.datasearchpath, filename); }
		string Bvh;
		if (System.IO.File.Exists(bvhFilePath)) {
			Bvh = System.IO.File.ReadAllText(bvhFilePath);//　bvhファイル読み込み
		}
		else {
			TextAsset LogDataAsset = Resources.Load(filename) as TextAsset;//　bvhファイル読み込み
			if (LogDataAsset == null) {
				return -1; //fail
			}
			Bvh = LogDataAsset.text;
		}
		

		string[] LogLines = Bvh.Split(new char[]{'\n','\r'}, System.StringSplitOptions.RemoveEmptyEntries);//Lineは行の情報
		
		string work;
		string[] tokens;
	
		int j=0;
		int section=0;
		int jmx=0;
		int timeexit=0;
		int n=0;
		int inode=0;
		float height_offset = 0.0f;
		
		
		foreach (string linestr in LogLines) {
			work =linestr;
			if (work.IndexOf("HIERARCHY") != -1){
				section=1;
			}
			if (work.IndexOf("MOTION") != -1){
				section=2;
			}
			
			//まずは、構造を記録
			if (section==1){
				if (work.IndexOf("ROOT") != -1){
					work =work.Substring(work.IndexOf("ROOT"));
					work.Trim();
					tokens = work.Split (new char[]{' ', '\t'}, System.StringSplitOptions.RemoveEmptyEntries);
					
					bvhjoint[j].name = tokens[1].Trim();
				}else if (work.IndexOf("JOINT") != -1){
					work =work.Substring(work.IndexOf("JOINT"));
					work.Trim();
					tokens = work.Split (new char[]{' ', '\t'}, System.StringSplitOptions.RemoveEmptyEntries);
					bvhjoint[j].name = tokens[1].Trim();		
				}else if (work.IndexOf("OFFSET") != -1){
					work =work.Substring(work.IndexOf("OFFSET"));
					work.Trim();
					tokens = work.Split (new char[]{' ', '\t'}, System.StringSplitOptions.RemoveEmptyEntries);
					// An OFFSET goes to bvhjoint[j], the joint whose CHANNELS line has not been
					// read yet, since j only advances at CHANNELS.
					bvhjoint[j].offx = float.Parse(tokens[1], CultureInfo.InvariantCulture);
					bvhjoint[j].offy =float.Parse(tokens[2], CultureInfo.InvariantCulture);
					bvhjoint[j].offz = float.Parse(tokens[3], CultureInfo.InvariantCulture);
					
					
					// height_offset sums the downward Y offsets of LeftHip, LeftKnee, LeftAnkle
					// and the OFFSET that follows LeftAnkle, giving a leg length. Example: 0, -18,
					// -17 and -3 give 38, so a root height of 38 is later stored as 1.0.
					if (bvhjoint[j].name == "LeftHip") {
						height_offset -= bvhjoint[j].offy;
					} else if (bvhjoint[j].name == "LeftKnee") {
						height_offset -= bvhjoint[j].offy;
					} else if (bvhjoint[j].name == "LeftAnkle") {
						n = 1;
						height_offset -= bvhjoint[j].offy;
					} else if (n == 1) {
						n = 0;
						height_offset -= bvhjoint[j].offy;
					}
					
					
				}else if (work.IndexOf("CHANNELS") != -1){
					work =work.Substring(work.IndexOf("CHANNELS"));
					work.Trim();
					tokens = work.Split (new char[]{' ', '\t'}, System.StringSplitOptions.RemoveEmptyEntries);
					bvhjoint[j].numchannels = int.Parse (tokens[1]);
					// Channels map to 0..2 for X/Y/Z position and 3..5 for X/Y/Z rotation, in the
					// order the file lists them; an unknown channel name leaves that slot
					// unchanged.
					for(int i=0;i<bvhjoint[j].numchannels;i++) {
						if(tokens[2+i] == "Xposition") {
							bvhjoint[j].channels[i] = 0;
						} else if(tokens[2+i] == "Yposition") {
							bvhjoint[j].channels[i] = 1;
						} else if(tokens[2+i] == "Zposition") {
							bvhjoint[j].channels[i] = 2;
						} else if(tokens[2+i] == "Xrotation") {
							bvhjoint[j].channels[i] = 3;
						} else if(tokens[2+i] == "Yrotation") {
							bvhjoint[j].channels[i] = 4;
						} else if(tokens[2+i] == "Zrotation") {
							bvhjoint[j].channels[i] = 5;
						}
					}
					j++;	
				}else{
					
				}
				
			}else	
				
				
				//ジョイントの登録番号をセットしておく
				if (section==2){
				
				// Runs once, on the MOTION line itself: jmx keeps the joint count and each joint
				// gets its E_NODE slot, or -1 when its name is not one of those listed.
				jmx=j;
				j=0;
				
				for (;j<jmx;j++){
					bvhjoint[j].inode=-1;	
					
					if (bvhjoint[j].name == "Hips") {
						bvhjoint[j].inode = (int)E_NODE.Hips;
					} else if (bvhjoint[j].name == "LeftHip") {
						bvhjoint[j].inode = (int)E_NODE.LeftHip;
					} else if (bvhjoint[j].name == "LeftKnee") {
						bvhjoint[j].inode = (int)E_NODE.LeftKnee;
					} else if (bvhjoint[j].name == "LeftAnkle") {
						bvhjoint[j].inode = (int)E_NODE.LeftAnkle;
					} else if (bvhjoint[j].name == "RightHip") {
						bvhjoint[j].inode = (int)E_NODE.RightHip;
					} else if (bvhjoint[j].name == "RightKnee") {
						bvhjoint[j].inode = (int)E_NODE.RightKnee;
					} else if (bvhjoint[j].name == "RightAnkle") {
						bvhjoint[j].inode = (int)E_NODE.RightAnkle;
					} else if (bvhjoint[j].name == "Chest") {
						bvhjoint[j].inode = (int)E_NODE.Chest;
					} else if (bvhjoint[j].name == "LeftCollar") {
						bvhjoint[j].inode = (int)E_NODE.LeftCollar;
					} else if (bvhjoint[j].name == "LeftShoulder") {
						bvhjoint[j].inode = (int)E_NODE.LeftShoulder;
					} else if (bvhjoint[j].name == "LeftElbow") {
						bvhjoint[j].inode = (int)E_NODE.LeftElbow;
					} else if (bvhjoint[j].name == "LeftWrist") {
						bvhjoint[j].inode = (int)E_NODE.LeftWrist;
					} else if (bvhjoint[j].name == "RightCollar") {
						bvhjoint[j].inode = (int)E_NODE.RightCollar;
					} else if (bvhjoint[j].name == "RightShoulder") {
						bvhjoint[j].inode = (int)E_NODE.RightShoulder;
					} else if (bvhjoint[j].name == "RightElbow") {
						bvhjoint[j].inode = (int)E_NODE.RightElbow;
					} else if (bvhjoint[j].name == "RightWrist") {
						bvhjoint[j].inode = (int)E_NODE.RightWrist;
					} else if (bvhjoint[j].name == "Neck") {
						bvhjoint[j].inode = (int)E_NODE.Neck;
					} else if (bvhjoint[j].name == "Head") {
						bvhjoint[j].inode = (int)E_NODE.Head;
					}
					
				}	
				section=3;
			}else
			//モーションを記録
			if (section==3){
				
				if (work.IndexOf("Frames:") != -1){
					//Frames:を消す
					work =work.Substring(7);					
					work.Trim();
					((mocapDb)mocapdb[id]).m_FrameCount =int.Parse(work);
					// A motion opened again under its name may have more frames than its array.
					if (((mocapDb)mocapdb[id]).m_pData.Length < ((mocapDb)mocapdb[id]).m_FrameCount){
						((mocapDb)mocapdb[id]).m_pData = new ManData[((mocapDb)mocapdb[id]).m_FrameCount];
						// Growing replaces the array, so earlier frames are dropped; a shorter
						// file keeps the larger array.
						for (int i=0;i<((mocapDb)mocapdb[id]).m_FrameCount;i++){
							((mocapDb)mocapdb[id]).m_pData[i].node = new Node[50];
						}
					}
				}else if (work.IndexOf("Frame Time:") != -1){
					//Frame Time:を消す
					work =work.Substring(11);					
					work.Trim();
					((mocapDb)mocapdb[id]).m_FrameTime =float.Parse(work, CultureInfo.InvariantCulture);
					// From the line after "Frame Time:", every line is one frame, and n restarts
					// at 0.
					timeexit=1;
					n=0;
				}else if (timeexit==1){
					tokens = work.Split (new char[]{' ', '\t'}, System.StringSplitOptions.RemoveEmptyEntries);
					// num walks the tokens in joint order and each joint's channel order, so a
					// root with 6 channels takes tokens 0..5 and a next joint with 3 takes 6..8;
					// joints with inode -1 still consume theirs.
					int num=0;
					for (j=0;j<jmx;j++){
						inode=bvhjoint[j].inode;

						for(int i=0;i<bvhjoint[j].numchannels;i++) {


							if(inode!=-1) {

								// Position channels are divided by height_offset; if no leg joints
								// were found it is 0 and the float division gives infinity or NaN
								// rather than an error.
								if(bvhjoint[j].channels[i] == 0) {

									((mocapDb)mocapdb[id]).m_pData[n].node[inode].mx = float.Parse(tokens[num], CultureInfo.InvariantCulture)/height_offset;
								} else if(bvhjoint[j].channels[i] == 1) {

									((mocapDb)mocapdb[id]).m_pData[n].node[inode].my = float.Parse(tokens[num], CultureInfo.InvariantCulture)/height_offset;
								} else if(bvhjoint[j].channels[i] == 2) {

									((mocapDb)mocapdb[id]).m_pData[n].node[inode].mz = float.Parse(tokens[num], CultureInfo.InvariantCulture)/ height_offset;
								} else if(bvhjoint[j].channels[i] == 3) {
									
									((mocapDb)mocapdb[id]).m_pData[n].node[inode].rx = float.Parse(tokens[num], CultureInfo.InvariantCulture);
								} else if(bvhjoint[j].channels[i] == 4) {

									((mocapDb)mocapdb[id]).m_pData[n].node[inode].ry = float.Parse(tokens[num], CultureInfo.InvariantCulture);
								} else if(bvhjoint[j].channels[i] == 5) {

									((mocapDb)mocapdb[id]).m_pData[n].node[inode].rz = float.Parse(tokens[num], CultureInfo.InvariantCulture);
								}
								
							}
							
							num++;
						}
						
					}

					n++;
					//  データ数を指定している場合、データ数となったら抜ける
					if(n==((mocapDb)mocapdb[id]).m_FrameCount){
						break;
					}
					
				}			   
				
			}
			
		}	
		
		// 0 means the file was read; a malformed number throws from Parse instead of returning -1.
		return 0;  
		
		
	}
	
	
	
	//データを返す

	public int getMotiondata(int id,ref ManData mdat,float t,int from,int to,bool ydiff)
	{
		int n0;
		int n1;
		float missratio;
		float afrom;
		float bfrom;
		
		mocapDb mm=((mocapDb)mocapdb[id]);
		
		// t is seconds since frame from; missratio is the fractional frame offset, which n0
		// truncates. Example: frame time 0.1, from 10, to 50 and t 0.25 give missratio 2.5, n0 12,
		// n1 13 and a weight of 0.5 on each.
		missratio=t/mm.m_FrameTime;
	
	
		n0 =(int)missratio+from;
				


		// prepare root information for computing ydiff.
		float baseX = mm.m_pData[from].node[0].mx;
		float baseY = mm.m_pData[from].node[0].my;
		float baseZ = mm.m_pData[from].node[0].mz;
		
		// to is exclusive: once n0 reaches to-1 that frame is held without blending and 0 is
		// returned, with root Y absolute whatever ydiff says.
		if(n0<to-1){
			n1=n0+1;
		}else{
			

			n0=to-1;
			mdat.node[0].mx =mm.m_pData[n0].node[0].mx-baseX;

			mdat.node[0].my=mm.m_pData[n0].node[0].my;
			mdat.node[0].mz=mm.m_pData[n0].node[0].mz-baseZ;

			mdat.node[0].rx=mm.m_pData[n0].node[0].rx;
			mdat.node[0].ry=mm.m_pData[n0].node[0].ry;
			mdat.node[0].rz=mm.m_pData[n0].node[0].rz;
			
			// Nodes 1..39 copy rotations only; mdat.node needs at least 40 entries.
			for (int i=1;i<40;i++){
				mdat.node[i].rx=mm.m_pData[n0].node[i].rx;		
				mdat.node[i].ry=mm.m_pData[n0].node[i].ry;		
				mdat.node[i].rz=mm.m_pData[n0].node[i].rz;		
			}					
			return 0;
		}
		
		afrom =missratio+from - n0;
		bfrom=1.0f-afrom;
		
		mdat.node[0].mx=bfrom*mm.m_pData[n0].node[0].mx+afrom*mm.m_pData[n1].node[0].mx-baseX;
		if(!ydiff){
			mdat.node[0].my=bfrom*mm.m_pData[n0].node[0].my+afrom*mm.m_pData[n1].node[0].my;
		}else{

			mdat.node[0].my=bfrom*mm.m_pData[n0].node[0].my+afrom*mm.m_pData[n1].node[0].my-baseY;

		}
		mdat.node[0].mz=bfrom*mm.m_pData[n0].node[0].mz+afrom*mm.m_pData[n1].node[0].mz-baseZ;
		for (int i=0;i<40;i++){
			float xdifference=mm.m_pData[n0].node[i].rx- mm.m_pData[n1].node[i].rx ;
			float ydifference=mm.m_pData[n0].node[i].ry- mm.m_pData[n1].node[i].ry ;
			float zdifference=mm.m_pData[n0].node[i].rz- mm.m_pData[n1].node[i].rz ;
			// More than 179 degrees between frames is taken as a wrap across ±180, since 179 and
			// -179 would blend to 0, so frame n0 is held for that node.
			if(Mathf.Abs(xdifference )>179 || Mathf.Abs(ydifference)>179 ||  Mathf.Abs(zdifference)>179){
				// these animation is not iterpolated, because they has flipping problem.
				
				mdat.node[i].rx=mm.m_pData[n0].node[i].rx;		
				mdat.node[i].ry=mm.m_pData[n0].node[i].ry;		
				mdat.node[i].rz=mm.m_pData[n0].node[i].rz;		
			}else{
				//interpolate the animation.
				mdat.node[i].rx=bfrom*mm.m_pData[n0].node[i].rx+afrom*mm.m_pData[n1].node[i].rx;		
				mdat.node[i].ry=bfrom*mm.m_pData[n0].node[i].ry+afrom*mm.m_pData[n1].node[i].ry;		
				mdat.node[i].rz=bfrom*mm.m_pData[n0].node[i].rz+afrom*mm.m_pData[n1].node[i].rz;		
			}
		}
		return 1;	
	}
	
	
	void Update () {
		
		
		
	}
	
}

/// <summary>
/// One joint from the HIERARCHY part: name, offset, channel codes 0..5 in file order, and its
/// E_NODE slot or -1.
/// </summary>
public struct BvhJoint
{
	public string name;
	public float offx, offy, offz;
	public int numchannels;
	public int[] channels;
	public int inode;
}
