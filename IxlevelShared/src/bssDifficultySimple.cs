/*
 * Describes one difficulty level for one language: a name, a points range from PointsStart to
 * PointsEnd, a per-question timeout and a visibility flag. Each property only passes through to
 * its backing field, so an object made with the empty constructor reports the field defaults:
 * language 1, points 100 to 500, timeout 30. Values are stored as given, with no range checks.
 */
using System;

namespace IxlevelShared
{
    public class bssDifficultySimple
    {
        private int _LanguageId = 1;
        private int _DifficultyId;
        /// <summary>
        /// Starts empty, so DifficultyName is null only if a caller assigns null.
        /// </summary>
        private string _DifficultyName = "";
        private int _PointsStart = 100;
        private int _PointsEnd = 500;
        private int _QuestionTimeout = 30;
        private bool _IsVisible;

        public int LanguageId
        {
            get
            {
                return _LanguageId;
            }
            set
            {
                _LanguageId = value;
            }
        }
        public int DifficultyId
        {
            get
            {
                return _DifficultyId;
            }
            set
            {
                _DifficultyId = value;
            }
        }
        public String DifficultyName
        {
            get
            {
                return _DifficultyName;
            }
            set
            {
                _DifficultyName = value;
            }
        }
        public int PointsStart
        {
            get
            {
                return _PointsStart;
            }
            set
            {
                _PointsStart = value;
            }
        }
        public int PointsEnd
        {
            get
            {
                return _PointsEnd;
            }
            set
            {
                _PointsEnd = value;
            }
        }
        public int QuestionTimeout
        {
            get
            {
                return _QuestionTimeout;
            }
            set
            {
                _QuestionTimeout = value;
            }
        }
        public bool IsVisible
        {
            get
            {
                return _IsVisible;
            }
            set
            {
                _IsVisible = value;
            }
        }


        /// <summary>
        /// Keeps every field default, for example PointsStart 100, PointsEnd 500 and
        /// QuestionTimeout 30, with IsVisible false.
        /// </summary>
        public bssDifficultySimple()
        {
        }

        /// <summary>
        /// Arguments map by position, with DiffId going to DifficultyId and Timeout to
        /// QuestionTimeout; IsVisible is not a parameter and stays false.
        /// </summary>
        public bssDifficultySimple(int DiffId, String DiffName, int PointsStart, int PointsEnd, int Timeout, int LanguageId)
        {
            this.DifficultyId = DiffId;
            this.DifficultyName = DiffName;
            this.PointsStart = PointsStart;
            this.PointsEnd = PointsEnd;
            this.QuestionTimeout = Timeout;
            this.LanguageId = LanguageId;
        }
    }
}
