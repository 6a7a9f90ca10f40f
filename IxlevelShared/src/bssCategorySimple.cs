/*
 * Summarises one category in one language: its name, a visibility flag, question counts and the
 * ids of its questions.
 */
using System;

namespace IxlevelShared
{
    public class bssCategorySimple
    {
        public int CategoryId { get; set; }
        public int LanguageId { get; set; }
        public String CategoryName { get; set; }
        public String CategoryNameReadable { get; set; }
        private System.Collections.Generic.List<int> _questionIds = new System.Collections.Generic.List<int>();// ids of the questions
        public bool isVisible { get; set; }

        /// <summary>
        /// Questions and QuestionsActive are plain counts; nothing here ties them to the length of
        /// QuestionIds.
        /// </summary>
        public int Questions { get; set; }
        public int QuestionsActive { get; set; }

        /// <summary>
        /// A null list, whether it was never filled or was set to null, is replaced by an empty
        /// list that is stored on the first read.
        /// </summary>
        public System.Collections.Generic.List<int> QuestionIds
        {
            get
            {
                if (_questionIds == null)
                    _questionIds = new System.Collections.Generic.List<int>();
                return _questionIds;
            }
            set
            {
                _questionIds = value;
            }
        }
        public bool IsIAP { get; set; }

        public bssCategorySimple()
        {
        }

        public bssCategorySimple(int CategoryId, String CategoryName, int LanguageId, bool isVisible, int Questions, int QuestionsActive, System.Collections.Generic.List<int> QuestionIds)
        {
            this.CategoryId = CategoryId;
            this.CategoryName = CategoryName;
            // CategoryNameReadable starts as a copy of CategoryName; IsIAP is not a parameter and
            // stays false.
            this.CategoryNameReadable = CategoryName;
            this.LanguageId = LanguageId;
            this.isVisible = isVisible;
            this.Questions = Questions;
            this.QuestionsActive = QuestionsActive;
            this.QuestionIds = QuestionIds;
        }

    }
}
