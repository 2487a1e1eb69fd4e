/*
 * Builds a reference frame from five picked 3D points and converts any point into grid labels and
 * millimetre values in that frame. Callers first set the AC, PC and three mid-sagittal points
 * through the properties, whose setters keep each pair ordered. CreatePlanes then derives the
 * mid-sagittal plane, three cross planes and six boundary planes at fixed offsets, and collects
 * the boundary planes into BoundingBox. All GetGrid and mm methods read those plane fields, so
 * CreatePlanes must run before them; each method picks a side of one reference plane and scales
 * the point's share of the span to the matching boundary plane.
 */
using System;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Atlas
{
    class TalairachOrientationState
    {
        #region declarations

        /// <summary>
        /// íì¬ ìë¹ì ì             
        /// </summary>
        Vector3 _ptAC;

        /// <summary>
        /// íì¬ í¬ì¤í°ë¦¬ì ì          
        /// </summary>
        Vector3 _ptPC;

        /// <summary>
        /// The superior, inferior and posterior points only serve to span the mid-sagittal plane;
        /// CreatePlanes takes its normal from them.
        /// </summary>
        Vector3 _ptMidSagittalSuperior;

        Vector3 _ptMidSagittalInferior;

        Vector3 _ptMidSagittalPosterior;

        /// <summary>
        /// Built in CreatePlanes through the superior point with the negated cross-product normal;
        /// GetOrigin projects AC onto it.
        /// </summary>
        Plane _plnMidSagittal;

        Plane _plnACPC;

        /// <summary>
        /// VAC passes through the origin and VPC through the PC point, and both use the same
        /// direction, so they are parallel.
        /// </summary>
        Plane _plnVAC;

        Plane _plnVPC;

        /// <summary>
        /// Each boundary plane sits at a fixed offset from the origin and is rebuilt on every
        /// CreatePlanes call.
        /// </summary>
        BoxPlane _plnAnterior;

        BoxPlane _plnPosterior;

        BoxPlane _plnSuperior;

        BoxPlane _plnInferior;

        BoxPlane _plnRight;

        BoxPlane _plnLeft;

        Box _boundingBox;
        #endregion
        /// <summary>
        /// ì¤ë¦¬ì¤ìí ìíìì í¨ ì¬ë¶           
        /// </summary>
        public bool IsValid
        {
            get
            {
                // default(Vector3) marks a point as unset, so a point picked exactly at (0,0,0)
                // also counts as missing.
                return ((_ptAC != default(Vector3)) &&
                    (_ptPC != default(Vector3)) &&
                    (_ptMidSagittalSuperior != default(Vector3)) &&
                    (_ptMidSagittalInferior != default(Vector3)) &&
                    (_ptMidSagittalPosterior != default(Vector3)));
            }
        }

        /// <summary>
        /// ACì  ì í (ACì ì Yì¶ ê°ì´ íìì ì ìì¤ ë¤ì½ëë¦½ë¤)                 
        /// </summary>
        public Vector3 ACPoint
        {
            get
            {
                return _ptAC;
            }
            set
            {
                _ptAC = value;

                // The swap only happens once PC is set, and it keeps AC.Y no greater than PC.Y;
                // for example, setting AC to Y=30 while PC has Y=10 leaves AC at Y=10 and PC at
                // Y=30.
                if ((_ptPC != default(Vector3)) &&
                    (_ptPC.Y < _ptAC.Y))
                {
                    Vector3 tmp = _ptAC;
                    _ptAC = _ptPC;
                    _ptPC = tmp;
                }
            }
        }

        /// <summary>
        /// PCì  ì í (PCì ì Yì¶ê°ì´ íìì ìë³´ë¤ í¬ë©´ ì ìì¤ ë¤ì½ëë¦½ë¤)
        /// </summary>
        public Vector3 PCPoint
        {
            get
            {
                return _ptPC;
            }
            set
            {
                _ptPC = value;

                // This mirrors the AC setter's check, so the AC.Y <= PC.Y ordering holds no matter
                // which point is set last.
                if ((_ptAC != default(Vector3)) &&
                    (_ptPC.Y < _ptAC.Y))
                {
                    Vector3 tmp = _ptAC;
                    _ptAC = _ptPC;
                    _ptPC = tmp;
                }
            }
        }

        /// <summary>
        /// ì¤ë¦¬ì¤ìí ë©´ ìì  ì  ì í (Zì¶ê°ì´ íìì ì ìë³´ë¤ ì¬ë©´ ì ìì¤ ë¤ì½ëë¦½ë¤)
        /// </summary>
        public Vector3 MidSagittalSuperiorPoint
        {
            get
            {
                return _ptMidSagittalSuperior;
            }
            set
            {
                _ptMidSagittalSuperior = value;

                // Once both points are set, this keeps the superior Z at least as large as the
                // inferior Z, whichever one is set last.
                if ((_ptMidSagittalInferior != default(Vector3)) &&
                    (_ptMidSagittalInferior.Z > _ptMidSagittalSuperior.Z))
                {
                    Vector3 tmp = _ptMidSagittalSuperior;
                    _ptMidSagittalSuperior = _ptMidSagittalInferior;
                    _ptMidSagittalInferior = tmp;
                }
            }
        }

        /// <summary>
        /// ì¤ë¦¬ì¤ìí ë©´ íì  ì  ì í
        /// </summary>
        public Vector3 MidSagittalInferiorPoint
        {
            get
            {
                return _ptMidSagittalInferior;
            }
            set
            {
                _ptMidSagittalInferior = value;

                if ((_ptMidSagittalSuperior != default(Vector3)) &&
                    (_ptMidSagittalInferior.Z > _ptMidSagittalSuperior.Z))
                {
                    Vector3 tmp = _ptMidSagittalSuperior;
                    _ptMidSagittalSuperior = _ptMidSagittalInferior;
                    _ptMidSagittalInferior = tmp;
                }
            }
        }

        /// <summary>
        /// ì¤ë¦¬ì¤ìí ë©´ ì í ì  ì í
        /// </summary>
        public Vector3 MidSagittalPosteriorPoint
        {
            get
            {
                return _ptMidSagittalPosterior;
            }
            set
            {
                // This point is stored as given; no ordering is applied to it.
                _ptMidSagittalPosterior = value;
            }
        }

        /// <summary>
        /// í¡ì ê¸°ì¤ ì¢íì ì¹´íë¡ê·¸ë°ì¤ ìì± ê°ì²´
        /// </summary>
        public Box BoundingBox
        {
            get
            {
                return _boundingBox;
            }
            private set
            {
                _boundingBox = value;
            }
        }

        /// <summary>
        /// íì¬ ì§ì ìì¤ íëí ë£¨í´ìì ìì(MSF)ì 6ê°ì§ íë©´(2 cut plane + 4 boundary planes)ì ë§ë ë¤
        /// </summary>
        public void CreatePlanes()
        {
            // Throws unless all five points are set, since every direction below depends on them.
            if (this.IsValid == false)
                throw new InvalidOperationException();

            // Unit vector pointing from PC toward AC.
            Vector3 dirAC2PC = Vector3.Normalize(_ptAC - _ptPC);
            Vector3 dirMSF1 = Vector3.Normalize(_ptMidSagittalSuperior - _ptMidSagittalInferior);
            Vector3 dirMSF2 = Vector3.Normalize(_ptMidSagittalPosterior - _ptMidSagittalInferior);
            // Normal of the plane through the three mid-sagittal points, found from two edge
            // directions that share the inferior point.
            Vector3 dirNormalMSF = Vector3.Normalize(Vector3.Cross(dirMSF1, dirMSF2));
            // Perpendicular to both the normal and the AC–PC line, so it lies in the mid-sagittal
            // plane at right angles to that line.
            Vector3 dirVAC2PCxNormalMSF = Vector3.Normalize(Vector3.Cross(dirNormalMSF, dirAC2PC));
            // Crossing the unit normal with the previous vector gives the negated in-plane part of
            // the PC-to-AC direction, so this points from AC toward PC within the mid-sagittal
            // plane.
            Vector3 dirACPC2NormalMSF = Vector3.Normalize(Vector3.Cross(dirNormalMSF, dirVAC2PCxNormalMSF));

            _plnMidSagittal = new Plane(_ptMidSagittalSuperior, -dirNormalMSF);

            // Must follow the _plnMidSagittal assignment, because GetOrigin projects onto that
            // field.
            Vector3 ptOrigin = GetOrigin();
            _plnACPC = new Plane(ptOrigin, dirVAC2PCxNormalMSF);
            _plnVAC = new Plane(ptOrigin, dirACPC2NormalMSF);
            _plnVPC = new Plane(PCPoint, dirACPC2NormalMSF);

            // Example offsets from the origin: right is +68 along the normal and left is −68;
            // anterior is 70 toward AC and posterior is 104 toward PC; superior is 74 along the
            // in-plane vertical and inferior is 44 against it.
            _plnRight = new BoxPlane(new Plane(ptOrigin + 68.0f * dirNormalMSF, -dirNormalMSF));
            _plnLeft = new BoxPlane(new Plane(ptOrigin - 68.0f * dirNormalMSF, dirNormalMSF));
            _plnAnterior = new BoxPlane(new Plane(ptOrigin - 70.0f * dirACPC2NormalMSF, dirACPC2NormalMSF));
            _plnPosterior = new BoxPlane(new Plane(ptOrigin + 104.0f * dirACPC2NormalMSF, -dirACPC2NormalMSF));
            _plnSuperior = new BoxPlane(new Plane(ptOrigin + 74.0f * dirVAC2PCxNormalMSF, -dirVAC2PCxNormalMSF));
            _plnInferior = new BoxPlane(new Plane(ptOrigin - 44.0f * dirVAC2PCxNormalMSF, dirVAC2PCxNormalMSF));

            this.BoundingBox = new Box(new BoxPlane[]{
            _plnRight, _plnLeft, _plnAnterior, _plnPosterior, _plnSuperior, _plnInferior});
        }

        /// <summary>
        /// ìì°í ë¼ì¸ê³¼ ì¤ë¦¬ì¤ìí ë©´ì´ êµì°¨íë ì  
        /// </summary>
        public Vector3 GetOrigin()
        {
            // Reads whatever _plnMidSagittal currently holds, so the result reflects the last
            // CreatePlanes call.
            return Plane.ProjectVector(_plnMidSagittal, _ptAC);
        }

        /// <summary>
        /// íì¬ ì¢íì Xì¶ ê·¸ë¦¬ëì¤í¬ë¦½í°
        /// </summary>
        /// <param name="v">ì¬ì©ì ì§ì  3D ì¢í</param>
        public string GetGridX(Vector3 v)
        {
            string _strGridX = String.Empty;
            string[] _gridXChar = new string[] { "a", "b", "c", "d" };

            // The sign of this value against the mid-sagittal plane chooses which side boundary
            // scales the column letter.
            float dot = Plane.DotCoordinate(_plnMidSagittal, v);

            if (dot >= 0.0f)
            {
                float dotLeft = Plane.DotCoordinate(_plnLeft.WorldCrossPlane, v);

                // With dot=17 and dotLeft=51, the ratio is 17/68=0.25, which times 4 gives index
                // 1, or "b".
                _strGridX = _gridXChar[(int)((dot / (dot + dotLeft)) * 4.0f)];
            }
            else
            {
                float dotRight = Plane.DotCoordinate(_plnRight.WorldCrossPlane, v);

                // This branch mirrors the one above: the negated dot is paired with the right
                // boundary, so both sides map onto the same four letters.
                _strGridX = _gridXChar[(int)((-dot / (-dot + dotRight)) * 4.0f)];
            }

            return _strGridX;
        }

        /// <summary>
        /// íì¬ ì¢íì Yì¶ ê·¸ë¦¬ëì¤í¬ë¦½í°
        /// </summary>
        /// <param name="v">ì¬ì©ì ì§ì  3D ì¢í</param>
        public string GetGridY(Vector3 v)
        {
            string _strGridY = String.Empty;
            string[] _gridYChar = new string[] { "A", "B", "C", "D", "E1", "E2", "E3", "F", "G", "H", "I" };

            float dot = Plane.DotCoordinate(_plnVAC, v);

            // This branch covers points on the anterior side of VAC and yields rows A to D; for
            // example, −dot=30 and dotAnterior=10 give 10/40×4=1, or "B".
            if (dot <= 0.0f)
            {
                float dotAnterior = Plane.DotCoordinate(_plnAnterior.WorldCrossPlane, v);

                _strGridY = _gridYChar[(int)((dotAnterior / (-dot + dotAnterior)) * 4.0f)];
            }

            // The value against VPC splits the region past VAC. When dot<=0, neither branch below
            // runs, so the anterior label stands.
            float dot2 = Plane.DotCoordinate(_plnVPC, v);

            // VPC plane
            if (dot > 0.0f && dot2 >= 0.0f)
            {
                float dotPosterior = Plane.DotCoordinate(_plnPosterior.WorldCrossPlane, v);

                // Rows from index 7 onward cover points past VPC; for example, dot2=25 and
                // dotPosterior=75 give 0.25×4=1, plus 7 is index 8, or "G".
                _strGridY = _gridYChar[((int)((dot2 / (dot2 + dotPosterior)) * 4.0f) + 7)]; // 4 + 3
            }
            else if (dot > 0.0f)
            {
                // Between VAC and VPC the span is split three ways into E1 to E3; for example,
                // dot=10 and dot2=−20 give 10/30×3=1, plus 4 is index 5, or "E2".
                _strGridY = _gridYChar[((int)((dot / (dot + -dot2)) * 3.0f) + 4)]; // 4
            }

            return _strGridY;
        }

        /// <summary>
        /// íì¬ ì¢íì Zì¶ ê·¸ë¦¬ëì¤í¬ë¦½í°
        /// </summary>
        /// <param name="v">ì¬ì©ì ì§ì  3D ì¢í</param>
        public string GetGridZ(Vector3 v)
        {
            string _strGridZ = String.Empty;

            float dot = Plane.DotCoordinate(_plnACPC, v);

            if (dot >= 0.0f)
            {
                float dotSuperior = Plane.DotCoordinate(_plnSuperior.WorldCrossPlane, v);

                // Above the AC–PC plane the label counts 1 to 8 from the superior boundary down;
                // for example, dot=37 and dotSuperior=37 give 0.5×8+1=5, or "5".
                _strGridZ = ((int)((dotSuperior / (dot + dotSuperior)) * 8.0f + 1.0f)).ToString(); // 1
            }
            else
            {
                float dotInferior = Plane.DotCoordinate(_plnInferior.WorldCrossPlane, v);

                // Below the plane the labels continue from 9; for example, −dot=11 and
                // dotInferior=33 give 0.25×4+9=10, or "10".
                _strGridZ = ((int)((-dot / (-dot + dotInferior)) * 4.0f + 9.0f)).ToString(); // 9
            }

            return _strGridZ;
        }

        /// <summary>
        /// íì¬ ì¢íê³ì mm ë¨ì ê°
        /// </summary>
        /// <param name="v">ì¬ì©ì ì§ì  3D ì¢í</param>
        public float GetXmm(Vector3 v)
        {
            float _Xmm = 0.0f;

            float dot = Plane.DotCoordinate(_plnMidSagittal, v);

            if (dot >= 0.0f)
            {
                float dotLeft = Plane.DotCoordinate(_plnLeft.WorldCrossPlane, v);

                // On this side the result is negative; for example, dot=17 and dotLeft=51 give
                // −0.25×68=−17.
                _Xmm = -((dot / (dot + dotLeft))) * 68.0f;
            }
            else
            {
                float dotRight = Plane.DotCoordinate(_plnRight.WorldCrossPlane, v);

                // On the right side the result is positive, with the same 68 scale.
                _Xmm = -dot / (-dot + dotRight) * 68.0f;
            }

            return _Xmm;
        }

        /// <summary>
        /// íì¬ ì¢íê³ì mm ë¨ì ê°
        /// </summary>
        /// <param name="v">ì¬ì©ì ì§ì  3D ì¢í</param>
        public float GetYmm(Vector3 v)
        {
            float _Ymm = 0.0f;

            float dot = Plane.DotCoordinate(_plnVAC, v);

            if (dot <= 0.0f)
            {
                float dotAnterior = Plane.DotCoordinate(_plnAnterior.WorldCrossPlane, v);

                // The anterior side gives positive values; for example, −dot=35 and dotAnterior=35
                // give 0.5×70=35.
                _Ymm = -dot / (-dot + dotAnterior) * 70.0f;
            }
            else
            {
                float dotPosterior = Plane.DotCoordinate(_plnPosterior.WorldCrossPlane, v);

                // The posterior side gives negative values; for example, dot=20 and
                // dotPosterior=80 give −0.2×102=−20.4.
                _Ymm = -((dot / (dot + dotPosterior)) * 102.0f);
            }

            return _Ymm;
        }

        /// <summary>
        /// íì¬ ì¢íê³ì mm ë¨ì ê°
        /// </summary>
        /// <param name="v">ì¬ì©ì ì§ì  3D ì¢í</param>
        public float GetZmm(Vector3 v)
        {
            float _Zmm = 0.0f;

            float dot = Plane.DotCoordinate(_plnACPC, v);

            if (dot >= 0.0f)
            {
                float dotSuperior = Plane.DotCoordinate(_plnSuperior.WorldCrossPlane, v);

                // Above the AC–PC plane the result is scaled by 74; for example, dot=37 and
                // dotSuperior=37 give 37.
                _Zmm = dot / (dot + dotSuperior) * 74.0f;
            }
            else
            {
                float dotInferior = Plane.DotCoordinate(_plnInferior.WorldCrossPlane, v);

                // Below the plane the result is scaled by 44 and negated; for example, −dot=11 and
                // dotInferior=33 give −11.
                _Zmm = -(-dot / (-dot + dotInferior) * 44.0f);
            }

            return _Zmm;
        }
    }
}
