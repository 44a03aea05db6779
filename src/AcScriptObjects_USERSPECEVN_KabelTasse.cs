/*
 * Turns a polyline the user picks in AutoCAD into a drawn cable tray. The tray is made of one or
 * two offset edges, two end lines that close the outline, and evenly spaced cross lines that stand
 * for the lids. The class plugs into a script host through overridden CBoxBase members, which
 * return German text when the current language code starts with "DE" and English otherwise. The
 * parameter properties are edited in a property grid and store width, lid spacing, offset side and
 * two optional layer names in private fields that executeFunction later reads. executeFunction
 * first prompts for the entity, then locks the document and builds every new entity in one
 * transaction, which is committed only if each step succeeded.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace TORTERIO.CBox {

    /// <summary>
    /// Allows instances, including the parameter fields below, to be serialized.
    /// </summary>
    [global::System.Serializable]
    public class AcScriptObjects_USERSPECEVN_KabelTasse : CBoxBase {
        #region --------------------------------------------------------------------------Class Variables-Private
        /// <summary>
        /// Layer for the offset edge curves; when empty or blank, the new curves keep whatever
        /// layer they already carry.
        /// </summary>
        private string pLayer_PLine2;
        /// <summary>
        /// Layer for the end lines and cross lines; when empty, end lines keep their default layer
        /// and cross lines go to the database's current layer.
        /// </summary>
        private string pLayer_SegLine;
        /// <summary>
        /// Full tray width in drawing units; the Width setter keeps it above zero.
        /// </summary>
        private double pWidth;
        /// <summary>
        /// Offset side code "R", "L" or "C"; executeFunction treats any other value, including the
        /// empty string that ConvertFrom returns for unknown text, like "R".
        /// </summary>
        private string pOffsetType;
        /// <summary>
        /// Target lid length; each straight segment is split into a whole number of equal steps
        /// close to this value.
        /// </summary>
        private double pSegDist;
        #endregion --------------------------------------------------------------------------Class Variables-Private
        #region --------------------------------------------------------------------------Class Construct Deconstruction
        /// <summary>
        /// Defaults are no layer names, a width of 0.2, an offset to the right and lids about 0.5
        /// long.
        /// </summary>
        public AcScriptObjects_USERSPECEVN_KabelTasse() {
            pLayer_PLine2 = "";
            pLayer_SegLine = "";
            pWidth = 0.2;
            pOffsetType = "R";
            pSegDist = 0.5;
        }
        #endregion --------------------------------------------------------------------------Class Construct Deconstruction
        #region --------------------------------------------------------------------------Class Properties-Public
        public override string AcScriptItemName {
            // will be actual 'Label' in CmdScript-GUI (Combo-Box)
            get {
                // German text is chosen when the short language code begins with "DE" in any
                // letter case; every other code gets English. The same test recurs throughout the
                // class.
                if (CBoxBase.LanguageCodeShort.ToUpper().StartsWith("DE")) {
                    return "Kabeltasse aus Polylinie erstellen";
                } else {
                    return "Cabletray creation from Polyline";
                }
            }
        }
        public override string AcScriptItemDescription {
            // will be shown in CmdScript-GUI, Tooltip
            get {
                if (CBoxBase.LanguageCodeShort.ToUpper().StartsWith("DE")) {
                    // Puts the group name, a colon and a line break in front of the same text as
                    // AcScriptItemName.
                    return AcScriptItemGroupName + ": " + "\r\n" + "Kabeltasse aus Polylinie erstellen";
                } else {
                    return AcScriptItemGroupName + ": " + "\r\n" + "Cabletray creation from Polyline";
                }
            }
        }
        public override string AcScriptItemGroupName {
            // will be used in/determining feedback in CmdScript-GUI, Tooltip, eg: AcScriptItemGroupName & ": " & AcScriptItemDescription
            // according to usual meaning, the name of the group and explaining text will be displayed after each other, so please
            // provide at least one empty space as separator between e.g. "TEST_SCRIPTS: ", this will not be enlarged/enhanced automatically.
            get {
                // Picks the localized group name by indexing the shared constants array with the
                // numeric language code.
                return CBoxToolsCAD.CBoxConstants.CBoxGroupName_USERSPEC[CBoxBase.LanguageCodeAsInt];
            }
        }
        public override bool AcScriptItemEnabled {
            get {
                // Always enabled, which is also the value initAssembly reports.
                return true;
            }
        }
        /// <summary>
        /// Returns the same text as AcScriptItemName in both languages.
        /// </summary>
        public override string AcScriptItemName_DISPLAY {
            get {
                if (CBoxBase.LanguageCodeShort.ToUpper().StartsWith("DE")) {
                    return "Kabeltasse aus Polylinie erstellen";
                } else {
                    return "Cabletray creation from Polyline";
                }
            }
        }
        public override string AcScriptItemDescriptionsLong() {
            // Builds a multi-line text with CR LF breaks; the empty line separates the summary
            // from the step description.
            string sRet = "";
            // this information is made available to extend and describe the function more than the short AcScriptItemDescription
            if (CBoxBase.LanguageCodeShort.ToUpper().StartsWith("DE")) {
                sRet = "Diese Funktion erstellt Kabeltasse aus Polylinie erstellen.";
                sRet += "\r\n";
                sRet += "\r\n" + "Erst wird die gezeigte Polylinie versetzt (je nach angegebener Richtung nach links, nach rechts, oder ausgehend von der Basispolylinie als Mittellinie wird nach beiden Richtungen versetzt.";
                sRet += "\r\n" + "Abschließend werden an den geraden Segmenten Teilungen als Linien eingezeichnet (Deckel).";
            } else {
                sRet = "This function creates a display representation of a cabletry based on a polyline, which needs to be selected.";
                sRet += "\r\n";
                sRet += "\r\n" + "The Offset is created to the left or right or - in case the base-polyline is a centerline - to both sides with the half width.";
                sRet += "\r\n" + "Then lines/segements are created to symbolize the lids";
            }
            return sRet;
        }
        public override string ModuleLimitedToCompanies {
            // access / this module just to people having company shortcuts for 'ELTATIA' or starting with 'TORTERIO_'
            get {
                // The list is comma-separated, and its second entry ends in an asterisk wildcard.
                return "ELTATIA,TORTERIO_*";
            }
        }

        /// <summary>
        /// Reports readiness by returning AcScriptItemEnabled; any exception while reading it is
        /// written to the console and yields false.
        /// </summary>
        public override bool initAssembly(string Path) {
            bool bRet = false;
            try {
                bRet = AcScriptItemEnabled;
            }
            catch (Exception ex1) {
                Console.WriteLine(ex1.Message);
            }
            return bRet;
        }

        /****************************************
         ' DateFunctionIntroduction
         ' --------------------------------
         ' provide the 'introduction date' of every single script functionality
         ' it might be used to group the introduced functions according their introduction date
         ***************************************/
        public override string DateFunctionIntroduction {
            // Returned as a fixed year-month-day string.
            get { return "2018-10-30"; }
        }

        /// <summary>
        /// Uses the same fixed string format as DateFunctionIntroduction.
        /// </summary>
        public override string DateFunctionLastUpdate {
            get { return "2018-10-30"; }
        }
        #endregion --------------------------------------------------------------------------Class Properties-Public
        #region --------------------------------------------------------------------------Class Events-Public
        /// <summary>
        /// Returns false when nothing valid was picked, when any offset fails, or when an exception
        /// occurs. In every false case after the transaction starts, nothing is committed, so
        /// disposing the transaction discards the partial geometry.
        /// </summary>
        public override bool executeFunction(Autodesk.AutoCAD.ApplicationServices.Document AcadDoc)
        {
            /**********************************************************
            'main function of CommandScript to control execution flow
            '***********************************************************/
            bool bRet = true;
            // Stays Null unless the prompt succeeds; the second stage runs only while bRet is
            // still true, so it never opens a Null id.
            ObjectId idPLine = ObjectId.Null;
            if (bRet) {
                // get input from the user
                string sPrompt = "";
                string sRejectMsg = "";
                if (CBoxBase.LanguageCodeShort.ToUpper().StartsWith("DE")) {
                    sPrompt = "Polylinie wählen: ";
                    sRejectMsg = "Keine Polylinie, nur Polylinien sind zulässig: ";
                } else {
                    sPrompt = "Select polyline: ";
                    sRejectMsg = "Not a polyline, please select only polylines: ";
                }
                PromptEntityOptions peo = new PromptEntityOptions(sPrompt);
                peo.SetRejectMessage(sRejectMsg);
                // With exactMatch set to true, only Polyline and Polyline2d themselves are
                // accepted and not derived classes. Both derive from Curve, which the later cast
                // relies on.
                peo.AddAllowedClass(typeof(Polyline), true);
                peo.AddAllowedClass(typeof(Polyline2d), true);
                PromptEntityResult per = AcadDoc.Editor.GetEntity(peo);
                // A cancelled or failed pick, for example pressing Escape, reports a message and
                // ends the command with false before any lock is taken.
                if (((per != null) && (per.Status == PromptStatus.OK)) && per.ObjectId.IsValid) {
                    idPLine = per.ObjectId;
                } else {
                    if (CBoxBase.LanguageCodeShort.ToUpper().StartsWith("DE")) {
                        TORTERIO.TORTERIOAcadConn.TORTERIOAcConn.AcSendMessage("Kein Element ausgewählt");
                    } else {
                        TORTERIO.TORTERIOAcadConn.TORTERIOAcConn.AcSendMessage("No (valid) object selected");
                    }
                    bRet = false;
                }
            }
            if (bRet) {
                DocumentLock dLock = null;
                Transaction Trans1 = null;
                try {
                    // The lock is taken before the transaction and released after it in finally,
                    // so every write happens while the document is locked.
                    dLock = AcadDoc.LockDocument();
                    // start transaction
                    Trans1 = AcadDoc.TransactionManager.StartTransaction();
                    // the active database
                    Database AcDB = AcadDoc.Database;
                    // get the model space
                    BlockTableRecord btr = TORTERIO.TORTERIOAcadConn.TORTERIOAcTools.getModelSpace(ref Trans1, ref AcDB, OpenMode.ForWrite);
                    // Opened only for read, because the source polyline is offset and measured but
                    // never changed.
                    Curve cvLine = (Curve)Trans1.GetObject(idPLine, OpenMode.ForRead);
                    // With a width of 0.2, dOffset becomes -0.2 for L, 0.2 for R and any other
                    // code, and 0.1 for C, where two curves at plus and minus 0.1 together make
                    // the full 0.2.
                    double dOffset = pWidth;
                    switch (pOffsetType) {
                        case "L":
                            dOffset = -1 * pWidth;
                            break;
                        case "R":
                            dOffset = 1 * pWidth;
                            break;
                        case "C":
                            dOffset = 0.5 * pWidth;
                            break;
                        default:
                            dOffset = 1 * pWidth;
                            break;
                    }
                    Curve cvOriginMA = null;
                    Curve cvOffsetPlus = null;
                    Curve cvOffsetMinus = null;
                    if (bRet) {
                        // Only a single result curve is accepted; GetOffsetCurves can return
                        // several pieces, for example when an inward offset collapses, and that
                        // case counts as a failure.
                        DBObjectCollection dbObjCol = cvLine.GetOffsetCurves(dOffset);
                        if ((dbObjCol != null) && (dbObjCol.Count == 1)) {
                            // offset curve should work
                            cvOffsetPlus = (Curve)dbObjCol[0];
                            // add this new objects to the btr
                            btr.AppendEntity(cvOffsetPlus);
                            // Registering the new curve with the transaction makes it part of
                            // either the commit or the rollback.
                            Trans1.AddNewlyCreatedDBObject(cvOffsetPlus, true);
                            // set layer
                            if (!String.IsNullOrEmpty(pLayer_PLine2.Trim())) {
                                // AcDB is refreshed from the document before each createLayer
                                // call, which takes it by ref. If the returned id is invalid, the
                                // curve keeps its layer.
                                AcDB = AcadDoc.Database;
                                ObjectId idLayer2 = CBoxToolsCAD.createLayer(ref Trans1, ref AcDB, pLayer_PLine2.Trim());
                                if (idLayer2.IsValid) {
                                    cvOffsetPlus.LayerId = idLayer2;
                                }
                            }
                        } else {
                            // offset of curve failed
                            if (CBoxBase.LanguageCodeShort.ToUpper().StartsWith("DE")) {
                                TORTERIO.TORTERIOAcadConn.TORTERIOAcConn.AcSendMessage("Fehler beim Versetzen");
                            } else {
                                TORTERIO.TORTERIOAcadConn.TORTERIOAcConn.AcSendMessage("Error offsetting the element");
                            }
                            bRet = false;
                        }
                    }
                    if (bRet) {
                        // if the offset width is supposed to be symmetrical (C), the first offset must be afterwards offsetted the other way around
                        if ("C" == pOffsetType) {
                            // The second offset mirrors the first from the original line, for
                            // example -0.1 when dOffset is 0.1, so the picked polyline ends up as
                            // the centerline.
                            DBObjectCollection dbObjCol = cvLine.GetOffsetCurves(-1 * dOffset);
                            if ((dbObjCol != null) && (dbObjCol.Count == 1)) {
                                // offset curve should work
                                cvOffsetMinus = (Curve)dbObjCol[0];
                                btr.AppendEntity(cvOffsetMinus);
                                Trans1.AddNewlyCreatedDBObject(cvOffsetMinus, true);
                                if (!String.IsNullOrEmpty(pLayer_PLine2.Trim())) {
                                    AcDB = AcadDoc.Database;
                                    ObjectId idLayer2 = CBoxToolsCAD.createLayer(ref Trans1, ref AcDB, pLayer_PLine2.Trim());
                                    if (idLayer2.IsValid) {
                                        cvOffsetMinus.LayerId = idLayer2;
                                    }
                                }
                            } else {
                                // offset of curve failed
                                if (CBoxBase.LanguageCodeShort.ToUpper().StartsWith("DE")) {
                                    TORTERIO.TORTERIOAcadConn.TORTERIOAcConn.AcSendMessage("Fehler beim Versetzen");
                                } else {
                                    TORTERIO.TORTERIOAcadConn.TORTERIOAcConn.AcSendMessage("Error offsetting the element");
                                }
                                bRet = false;
                            }
                        }
                    }
                    // make sure the base line is available as well, regardless whether centered or not
                    if (bRet) {
                        if ("C" == pOffsetType) {
                            // In the centered case the picked polyline itself is the middle path.
                            // It stays open for read and must not be disposed, hence the identity
                            // check before Dispose further down.
                            cvOriginMA = cvLine;
                        } else {
                            // For L or R the middle path lies half way to the offset edge, e.g.
                            // width 0.2 to the right gives dOffset 0.2 and the middle path at 0.1.
                            // It is only used for placing cross lines and is never added to the
                            // drawing, so it is disposed once they are drawn.
                            DBObjectCollection dbObjCol = cvLine.GetOffsetCurves(0.5 * dOffset);
                            if ((dbObjCol != null) && (dbObjCol.Count == 1)) {
                                cvOriginMA = (Curve)dbObjCol[0];
                            } else {
                                // offset of curve failed
                                if (CBoxBase.LanguageCodeShort.ToUpper().StartsWith("DE")) {
                                    TORTERIO.TORTERIOAcadConn.TORTERIOAcConn.AcSendMessage("Fehler beim Versetzen (M)");
                                } else {
                                    TORTERIO.TORTERIOAcadConn.TORTERIOAcConn.AcSendMessage("Error offsetting the element (M)");
                                }
                                bRet = false;
                            }
                        }
                    }
                    // lines to close the curves re segementation
                    if (bRet) {
                        Line ln1 = null;
                        Line ln2 = null;
                        // For L or R the outline is the base line plus one offset, so the end
                        // lines join the base and offset ends. For C they join the two offsets,
                        // and the base line stays inside the outline.
                        if (cvOffsetMinus == null) {
                            // there is no minus...or the base line was the centerline
                            ln1 = new Line(cvLine.StartPoint, cvOffsetPlus.StartPoint);
                            ln2 = new Line(cvLine.EndPoint, cvOffsetPlus.EndPoint);
                        } else {
                            ln1 = new Line(cvOffsetPlus.StartPoint, cvOffsetMinus.StartPoint);
                            ln2 = new Line(cvOffsetPlus.EndPoint, cvOffsetMinus.EndPoint);
                        }
                        btr.AppendEntity(ln1);
                        Trans1.AddNewlyCreatedDBObject(ln1, true);
                        btr.AppendEntity(ln2);
                        Trans1.AddNewlyCreatedDBObject(ln2, true);
                        // Follows the same layer rule as the offset edges, using the segment layer
                        // name; an invalid id leaves both lines on their default layer.
                        if (!String.IsNullOrEmpty(pLayer_SegLine.Trim())) {
                            AcDB = AcadDoc.Database;
                            ObjectId idLayerSeg = CBoxToolsCAD.createLayer(ref Trans1, ref AcDB, pLayer_SegLine.Trim());
                            if (idLayerSeg.IsValid) {
                                ln1.LayerId = idLayerSeg;
                                ln2.LayerId = idLayerSeg;
                            }
                        }
                    }
                    if (bRet) {
                        // now the segmentation(s) of 90-degree-lines
                        // we will do so on the middle path (or base path, if so)
                        ObjectId idLayerCross = AcadDoc.Database.Clayer;
                        if (!String.IsNullOrEmpty(pLayer_SegLine.Trim())) {
                            AcDB = AcadDoc.Database;
                            ObjectId idLayerSeg = CBoxToolsCAD.createLayer(ref Trans1, ref AcDB, pLayer_SegLine.Trim());
                            if (idLayerSeg.IsValid) {
                                idLayerCross = idLayerSeg;
                            }
                        }
                        // EndParam of a polyline counts its vertices as whole parameters, so each
                        // dParam step from 0 to EndParam-1 walks one segment; a closed polyline
                        // adds its closing segment the same way. A fractional EndParam, as on a
                        // spline-like curve, would leave the remainder unvisited.
                        double dLastSegParam = (cvOriginMA.EndParam - 1);
                        for (double dParam = 0; dParam <= dLastSegParam; dParam++) {
                            // The segment length is the difference of the cumulative distances at
                            // the segment's two whole parameters.
                            double dThisSegLen = (cvOriginMA.GetDistanceAtParameter(dParam + 1) - cvOriginMA.GetDistanceAtParameter(dParam));
                            // A segment 2.2 long with a pSegDist of 0.5 gives 4.4, which rounds to
                            // 4 steps of 0.55. A segment no longer than half of pSegDist rounds to
                            // 0, because Math.Round takes 0.5 to the even 0. The double division
                            // then gives infinity, or NaN for a zero length, the while test fails,
                            // and that segment gets no cross line.
                            int nSegs = Convert.ToInt32(Math.Round(dThisSegLen / pSegDist));
                            double dThisSegStep = dThisSegLen / nSegs;
                            // Starting one step in keeps a cross line off the segment start. With
                            // 4 steps of 0.55, lines fall at 0.55, 1.10 and 1.65, and the loop
                            // stops because 2.2 is not below 1.925.
                            double dI = dThisSegStep;
                            // Stopping half a step before the end keeps a cross line off the
                            // segment end even when the steps add up to just under its length, so
                            // each segment gets nSegs - 1 lines and none on a shared vertex.
                            while (dI < (dThisSegLen - 0.5 * dThisSegStep)) {
                                // Distances are measured along the whole middle path, so the
                                // segment's start distance is added to the offset within the
                                // segment.
                                Point3d p1 = cvOriginMA.GetPointAtDist(dI + cvOriginMA.GetDistanceAtParameter(dParam));
                                // Gives the direction of the path tangent at p1 as an angle
                                // measured in the plane built by new Plane(); GetFirstDerivative
                                // is called with the point on the curve.
                                double dAngle = cvOriginMA.GetFirstDerivative(p1).AngleOnPlane(new Plane());
                                // The cross line reaches pWidth/2 to each side of the middle path,
                                // at a quarter turn from the tangent. For L or R the middle path
                                // lies halfway, so the line spans from the base line to the offset
                                // edge; for C it spans between the two offsets.
                                Point3d pA = CBoxToolsCAD.PolarPoint3D(p1, dAngle + 0.5 * Math.PI, pWidth / 2);
                                Point3d pB = CBoxToolsCAD.PolarPoint3D(p1, dAngle - 0.5 * Math.PI, pWidth / 2);
                                Line lnCross = new Line(pA, pB);
                                lnCross.LayerId = idLayerCross;
                                // add this new objects to the btr
                                btr.AppendEntity(lnCross);
                                Trans1.AddNewlyCreatedDBObject(lnCross, true);
                                dI = (dI + dThisSegStep);
                            }
                        }
                    }
                    // cvOriginMA is still null when an earlier offset failed, hence the null test.
                    if ((cvOriginMA != null) && (cvOriginMA != cvLine)) {
                        cvOriginMA.Dispose();
                    }
                    // Without Commit, disposing the transaction in finally aborts it, dropping
                    // every entity appended so far.
                    if (bRet)
                        Trans1.Commit();
                }
                catch (Exception ex1) {
                    // The exception is passed with a localized text to the shared messaging helper
                    // and turns the result to false; finally still disposes the transaction and
                    // the lock.
                    if (CBoxBase.LanguageCodeShort.ToUpper().StartsWith("DE")) {
                        TORTERIO.TORTERIOTools.TORTERIOMessaging.MessageAdd2("Fehler bei der Kabeltassenerstellung", ex1, TORTERIO.TORTERIOTools.TORTERIOMessaging.MsgTypes.AllErrors);
                    } else {
                        TORTERIO.TORTERIOTools.TORTERIOMessaging.MessageAdd2("Error creating cabletray", ex1, TORTERIO.TORTERIOTools.TORTERIOMessaging.MsgTypes.AllErrors);
                    }
                    bRet = false;
                }
                finally {
                    // The transaction is disposed before the document lock, the reverse of the
                    // order in which they were acquired.
                    if (Trans1 != null) {
                        Trans1.Dispose();
                        Trans1 = null;
                    }
                    if (dLock != null) {
                        dLock.Dispose();
                        dLock = null;
                    }
                }
            }
            return bRet;
        }
        #endregion --------------------------------------------------------------------------Class Events-Public
        #region --------------------------------------------------------------------------Class Parameters-Public
        /// <summary>
        /// Both layer setters share one rule: empty or blank text is accepted and stored trimmed,
        /// while text containing any disallowed name character shows a message box and keeps the
        /// old value.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.DisplayName("Layer: PLine")]
        [System.ComponentModel.Description("Layername der versetzen Polylinie.\r\nLayername for offsetted polyline.")]
        [System.ComponentModel.Category("Function-Details")]
        public string Layer_PLine2 {
            get { return pLayer_PLine2; }
            set {
                // For example, "  Tray " is stored as "Tray", and "   " is stored as "", which
                // executeFunction reads as no layer.
                if ((!String.IsNullOrEmpty(value.Trim())) && (value.Trim().IndexOfAny(CBoxToolsCAD.CBoxConstants.DisallowedCharForNAMES.ToCharArray()) >= 0)) {
                    // invalid char eventually
                    if (CBoxBase.LanguageCodeShort.ToUpper().StartsWith("DE")) {
                        Microsoft.VisualBasic.Interaction.MsgBox("Ungültige Zeichen in Layername (nicht gültig sind: '" + CBoxToolsCAD.CBoxConstants.DisallowedCharForNAMES + ")");
                    } else {
                        Microsoft.VisualBasic.Interaction.MsgBox("Invalid character in layername (not valid: '" + CBoxToolsCAD.CBoxConstants.DisallowedCharForNAMES + ")");
                    }
                } else {
                    pLayer_PLine2 = value.Trim();
                }
            }
        }
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.DisplayName("Layer: SegLines")]
        [System.ComponentModel.Description("Layername für segementierte Darstellung der Deckel.\r\nLayername for segmented lines representing the lids.")]
        [System.ComponentModel.Category("Function-Details")]
        public string Layer_SegLine {
            get { return pLayer_SegLine; }
            set {
                if ((!String.IsNullOrEmpty(value.Trim())) && (value.Trim().IndexOfAny(CBoxToolsCAD.CBoxConstants.DisallowedCharForNAMES.ToCharArray()) >= 0)) {
                    // invalid char eventually
                    if (CBoxBase.LanguageCodeShort.ToUpper().StartsWith("DE")) {
                        Microsoft.VisualBasic.Interaction.MsgBox("Ungültige Zeichen in Layername (nicht gültig sind: '" + CBoxToolsCAD.CBoxConstants.DisallowedCharForNAMES + ")");
                    } else {
                        Microsoft.VisualBasic.Interaction.MsgBox("Invalid character in layername (not valid: '" + CBoxToolsCAD.CBoxConstants.DisallowedCharForNAMES + ")");
                    }
                } else {
                    pLayer_SegLine = value.Trim();
                }

            }
        }
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Width of Tray")]
        [System.ComponentModel.Description("Breite der Kabeltasse.\r\nWidth of cabletray")]
        [System.ComponentModel.Category("Function-Details")]
        public double Width {
            get { return pWidth; }
            set {
                // Zero or a negative width shows a message and keeps the previous width, so this
                // setter never leaves the offset distance at zero.
                if (value <= 0) {
                    if (CBoxBase.LanguageCodeShort.ToUpper().StartsWith("DE")) {
                        Microsoft.VisualBasic.Interaction.MsgBox("Wert 'Width of Tray' (Breite der Tasse) muss > 0.0 sein");
                    } else {
                        Microsoft.VisualBasic.Interaction.MsgBox("Value 'Width of Tray' has to be > 0.0");
                    }
                } else {
                    pWidth = value;
                }
            }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue(0.5)]
        [System.ComponentModel.DisplayName("Segmentation Distance")]
        [System.ComponentModel.Description("Abstand der Segmentierung/Deckellänge (entlang gerader Segmente, symbolische Darstellung).\r\nDistance of segmentation (length of lids) along straight segments, just used as symolization.")]
        [System.ComponentModel.Category("Function-Details")]
        public double SegDist {
            get { return pSegDist; }
            set {
                // A rejected value keeps the old spacing, so the division by pSegDist in
                // executeFunction is never by zero from this setter.
                if (value <= 0) {
                    if (CBoxBase.LanguageCodeShort.ToUpper().StartsWith("DE")) {
                        Microsoft.VisualBasic.Interaction.MsgBox("Wert 'Segmentation Distance' (symbolische Länge der Deckel) muss > 0.0 sein");
                    } else {
                        Microsoft.VisualBasic.Interaction.MsgBox("Value 'Segmentation Distance' has to be > 0.0");
                    }
                } else {
                    pSegDist = value;
                }
            }
        }
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Offset-Type")]
        [System.ComponentModel.Description("Versatztyp nach links, rechts, oder von der Mitte ausgehend nach beiden Seiten.\r\nDirection of offset to the right, to the left, or to both sides if the base-polyline represents the center-line.")]
        [System.ComponentModel.Category("Function-Details")]
        [global::System.ComponentModel.TypeConverterAttribute(typeof(AcOffsetTypeConverter))]
        public string OffsetType {
            get { return pOffsetType; }
            // Stored without checking; executeFunction treats anything other than "L" and "C" as
            // "R".
            set { pOffsetType = value; }
        }

        /// <summary>
        /// A property-grid converter that offers only the codes R, L and C and shows them by
        /// localized label. The three arrays are parallel, so index i in each names the same
        /// choice.
        /// </summary>
        public class AcOffsetTypeConverter : System.ComponentModel.StringConverter {
            private string[] pValuesToUse = null;
            private string[] pValuesToShowDE = null;
            private string[] pValuesToShowEN = null;

            public AcOffsetTypeConverter() {
                pValuesToUse = new string[] {
                    "R",
                    "L",
                    "C"
                };
                pValuesToShowDE = new string[] {
                    "Rechts",
                    "Links",
                    "Zentriert/Mitte"
                };
                pValuesToShowEN = new string[] {
                    "Right",
                    "Left",
                    "Centered"
                };
            }

            public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context) {
                //true means show a combobox -> ITypeDescriptorContext (MSDN 'provides context' for extended TypeConverter and ExpandableObjectConverter
                //objects) to the property grid and combobox for this property.
                return true;
            }

            /// <summary>
            /// Exclusive means the grid accepts only the listed values and allows no free typing.
            /// </summary>
            public override bool GetStandardValuesExclusive(System.ComponentModel.ITypeDescriptorContext context) {
                // return true means we want a dropdown for this property
                return true;
            }

            public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context) {
                // The standard values are the codes themselves; the grid shows each of them
                // through ConvertTo.
                return new StandardValuesCollection(pValuesToUse);
            }

            /// <summary>
            /// Looks up the displayed label in the current language's list and returns the code at
            /// the same index. For example, "Links" in German returns "L". Text that matches no
            /// label returns "", which the OffsetType setter stores as it is.
            /// </summary>
            public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
                string sRet = "";
                string[] sValuesToShow = pValuesToShowEN;
                if (CBoxBase.LanguageCodeShort.ToUpper().StartsWith("DE")) {
                    sValuesToShow = pValuesToShowDE;
                }
                // GetUpperBound(0) is the last index, 2, so all three entries are checked.
                for (int i = 0; i <= pValuesToUse.GetUpperBound(0); i++) {
                    if (sValuesToShow[i] == Convert.ToString(value)) {
                        sRet = pValuesToUse[i];
                        break;
                    }
                }
                return sRet;
            }

            /// <summary>
            /// Works in reverse of ConvertFrom: it finds the code and returns its label in the
            /// current language, so "C" shows as "Centered" in English. A value that is not a known
            /// code shows as "LL".
            /// </summary>
            public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType) {
                // all this is just eye-wash ... but it works =-)
                string sRet = "LL";
                for (int i = 0; i <= pValuesToUse.GetUpperBound(0); i++) {
                    if (pValuesToUse[i] == Convert.ToString(value)) {
                        if (CBoxBase.LanguageCodeShort.ToUpper().StartsWith("DE")) {
                            sRet = pValuesToShowDE[i];
                        } else {
                            sRet = pValuesToShowEN[i];
                        }
                        break;
                    }
                }
                return sRet;
            }
        }
        #endregion --------------------------------------------------------------------------Class Parameters-Public
    }
}
