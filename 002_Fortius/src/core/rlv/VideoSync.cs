using System;
using System.Collections;
using Fortius.brarelio;

namespace Fortius.core.rlv
{
	/// <summary>
	/// Calculates the video frame for a given distance
	/// </summary>
	public class VideoSync
	{
		public VideoSync(ArrayList dist_list)
		{
			frameDistList = dist_list;
		}
        // initialize frame-distance list
        protected void InitFrameInfo()
        {
            // Two calls fill both the current and the next item from the first records, so
            // interpolation has a segment ready.
            pPosFrameDist = 0;

            GetNextFrameDist();	// initialize frame	distance
            GetNextFrameDist();	// initialize frame	distance
        }

        // calculate the distance advanced in given frame
        protected bool GetFrameInfo(int nFrame)
        {
            // The next record is fetched once the frame passes the next item; only one step is
            // taken per call, and CalcFrame advances one frame at a time.
            if(nFrame > itemFrameDistNext.nFrame && pPosFrameDist >= 0)
                GetNextFrameDist();	// initialize frame	distance

            // Once the records have run out, the last distance per frame is used unchanged.
            if(nFrame > itemFrameDistNext.nFrame && pPosFrameDist < 0) 
                fFrameDistAct = itemFrameDistNext.fDist;
            else
            {
                float fFrameDelta = ( (float)(nFrame-itemFrameDist.nFrame) / (float)(itemFrameDistNext.nFrame - itemFrameDist.nFrame));
                float fDistDelta = itemFrameDistNext.fDist - itemFrameDist.fDist;

                // The curve is quadratic when speeding up and square-root when slowing down. For
                // example, halfway through a segment from 1 m to 2 m gives 1 + 0.25·1 = 1.25 m.
                if(fDistDelta < 0.0)
                    fFrameDelta = (float)Math.Sqrt(fFrameDelta);
                else
                    fFrameDelta = fFrameDelta*fFrameDelta;

                fFrameDistAct = itemFrameDist.fDist + fFrameDelta * fDistDelta;
            }

            return(true);
        }

        // calculate number of frame for wanted distance
        public int CalcFrame(float fDistEnd)
        {
            int nFrameRet = 0;
            InitFrameInfo();
            double fdist = 0;
            double fdist0 = 0;
            int nFrame = 0;
            // Per-frame distances are added up until the target is reached. A target of 0 or less
            // returns frame 0, and a list where every distance is 0 never ends.
            while (fdist<fDistEnd)	// calculate distance for this frame
            {
                GetFrameInfo(nFrame);
                fdist0 = fdist;
                fdist = fdist+fFrameDistAct;
                nFrame++;
            }
            nFrameRet = nFrame;
            // The frame before is used when its total lies closer to the target.
            if (Math.Abs(fdist0-fDistEnd)<Math.Abs(fdist-fDistEnd))
                nFrameRet--;
            return(nFrameRet);
        }

		// get next frame distance item
		protected void GetNextFrameDist()				
		{
			if (itemFrameDistNext != null)
			{
				itemFrameDist = itemFrameDistNext.Clone();
			}
			else
			{
				itemFrameDist = null;
			}

			if (pPosFrameDist >= 0)
			{
				if (pPosFrameDist == frameDistList.Count)
				{
					pPosFrameDist = -1;	// end of records
					return;
				}
				RlvProgram.RlvItemFrameDist item = (RlvProgram.RlvItemFrameDist)frameDistList[pPosFrameDist];
				pPosFrameDist++;
				// Records with a distance of 0 or less are skipped and the following record is read;
				// if none is left, the records count as ended.
				while (item.fDist <= 0 && pPosFrameDist < frameDistList.Count)
				{
					item = (RlvProgram.RlvItemFrameDist)frameDistList[pPosFrameDist];
					pPosFrameDist++;
				}
				if (item.fDist > 0)
				{
					itemFrameDistNext = item;
				}
				else
				{
					pPosFrameDist = -1;	// end of records
				}
			}
		}
    
		RlvProgram.RlvItemFrameDist	itemFrameDist;  
		RlvProgram.RlvItemFrameDist	itemFrameDistNext;  
		float fFrameDistAct;
        ArrayList frameDistList;
        int pPosFrameDist;
	}
}
