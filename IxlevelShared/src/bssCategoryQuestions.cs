/*
 * Carries a category's questions in two forms. One is List-based, with properties mapped to the
 * short JSON names cid, cin and gq. The other is an ObservableCollection-based copy for the UI.
 * The UI constructor copies id, name and question items into a new observable collection, so
 * adding or removing questions on one collection leaves the other unchanged, while the question
 * objects themselves are shared.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace IxlevelShared
{
    #region using JsonConvert
    public class bssCategoryQuestions
    {
        [JsonProperty("cid")] public int CategoryId { get; set; }
        [JsonProperty("cin")] public String CategoryName { get; set; } = "";


        private List<bssGameQuestion> _questions = new List<bssGameQuestion>();

        [JsonProperty("gq")]
        public List<bssGameQuestion> Questions
        {
            // Turns a null list into an empty one on read, so a payload with "gq": null or a
            // caller setting null still gives a usable list.
            get
            {
                if(_questions == null)
                    _questions = new List<bssGameQuestion>();
                return this._questions;
            }
            set { this._questions = value; }
        }

        public bssCategoryQuestions()
        {

        }

        public bssCategoryQuestions(int CategoryId, String CategoryName)
        {
            this.CategoryId = CategoryId;
            this.CategoryName = CategoryName;
        }

    }
    #endregion

    #region data for ui
    public class bssCategoryQuestionsUI
    {
        public int CategoryId { get; set; }
        public String CategoryName { get; set; } = "";

        private ObservableCollection<bssGameQuestion> _questions = new ObservableCollection<bssGameQuestion>();

        public ObservableCollection<bssGameQuestion> Questions
        {
            get
            {
                if (_questions == null)
                    _questions = new ObservableCollection<bssGameQuestion>();
                return this._questions;
            }
            set { this._questions = value; }
        }

        public bssCategoryQuestionsUI()
        {

        }

        public bssCategoryQuestionsUI(bssCategoryQuestions cats)
        {
            this.CategoryId = cats.CategoryId;
            this.CategoryName = cats.CategoryName;
            // Reads cats.Questions through its getter, so a null list on the source becomes an
            // empty collection; a null cats throws NullReferenceException.
            this.Questions = new ObservableCollection<bssGameQuestion>(cats.Questions);
        }
    }
    #endregion
}
