/*
 * Builds an answer form in a WPF grid from an evaluation's question list, keeping one QuestionView
 * per question in question order, so views[n-1] is question n. Build runs in the constructor, and
 * every radio-button change re-runs UpdateRelatedQuestions, which hides or shows whole questions
 * through the elements each view collects. The controls, together with the sliderAnswered flag,
 * hold the answers for the rest of the class. OutputFile writes them to CSV, Fill restores them
 * from such a file, and CheckObligatoryQuestions lists the gaps. ClacScore turns them into a score
 * row that OutputScore writes and then drops.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace DRABEVEL
{
    /// <summary>
    /// Lays out the questions of an evaluation.xml in a grid (radio buttons, a slider or a text
    /// box per question), and writes, reads back and scores the answers.
    /// Question and answer numbers (ConditionCheck, Change, RelationatedQuestion, the files) count
    /// from 1, as shown on screen; answer number 0 means nothing is selected.
    /// </summary>
    public class EvaluationModel
    {
        /// <summary>
        /// Per-question state created once by Build. Which of radioButtons, slider or textBox is
        /// used follows the question's answer kind, and radioButtons[j] matches
        /// RadioButtonAnswer[j], so answer number j+1 maps to index j.
        /// </summary>
        private class QuestionView
        {
            public Question question;
            public int number;
            /// <summary>
            /// Every grid element of the question, title first, so visibility can be set for the
            /// whole question at once and read back from its first entry.
            /// </summary>
            public List<UIElement> elements = new List<UIElement>();
            public List<RadioButton> radioButtons = new List<RadioButton>();
            public Slider slider;
            /// <summary>
            /// The slider starts at Min, so its value alone cannot tell an untouched slider from
            /// one moved back to Min; this flag records that the value was ever set.
            /// </summary>
            public bool sliderAnswered;
            public TextBox textBox;
        }

        private MenuEvaluationXml evaluationXml;
        private Grid grid;
        private double questionFontSize;
        private double answerFontSize;
        /// <summary>
        /// Pixel sizes: minimum height of question rows, heights of answers and sliders, and the
        /// left indent of answers (explanations get half of it).
        /// </summary>
        private int questionPxSize;
        private int answerPxSize;
        private int sliderPxSize;
        private int answerIndentPxSize;
        private double answerRadioButtonPxSize;

        /// <summary>
        /// Views in question order; View relies on views[n-1] being question n.
        /// </summary>
        private List<QuestionView> views = new List<QuestionView>();
        /// <summary>
        /// One row per ClacScore call: title, full marks, result. OutputScore writes them.
        /// </summary>
        private List<string[]> scoreRows = new List<string[]>();

        /// <summary>
        /// Build runs here, so the grid gets its rows as soon as the model exists; they are
        /// appended after any rows the grid already holds.
        /// </summary>
        public EvaluationModel(MenuEvaluationXml evaluationXml, Grid grid, double questionFontSize, double answerFontSize, int questionPxSize, int answerPxSize, int sliderPxSize, int answerIndentPxSize, double answerRadioButtonPxSize)
        {
            this.evaluationXml = evaluationXml;
            this.grid = grid;
            this.questionFontSize = questionFontSize;
            this.answerFontSize = answerFontSize;
            this.questionPxSize = questionPxSize;
            this.answerPxSize = answerPxSize;
            this.sliderPxSize = sliderPxSize;
            this.answerIndentPxSize = answerIndentPxSize;
            this.answerRadioButtonPxSize = answerRadioButtonPxSize;

            Build();
        }

        /// <summary>
        /// Each element gets its own Auto-height row at the bottom of the grid and is recorded in
        /// the view so the whole question can be hidden later.
        /// </summary>
        private void AddRow(QuestionView view, FrameworkElement element)
        {
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(element, grid.RowDefinitions.Count - 1);
            grid.Children.Add(element);
            view.elements.Add(element);
        }

        /// <summary>
        /// Per question: a numbered title row, an explanation row when there is text, then the
        /// answer rows. A non-empty RadioButtonAnswer wins over SliderLevelAnswer, and a question
        /// with neither gets a text box.
        /// </summary>
        private void Build()
        {
            List<Question> questions = evaluationXml.evaluationInfo.QuestionList;

            for (int i = 0; i < questions.Count; i++)
            {
                QuestionView view = new QuestionView { question = questions[i], number = i + 1 };
                views.Add(view);

                AddRow(view, new TextBlock
                {
                    Text = view.number.ToString() + ". " + view.question.QuestionText,
                    FontSize = questionFontSize,
                    MinHeight = questionPxSize,
                    Foreground = Brushes.White,
                    TextWrapping = TextWrapping.Wrap,
                    VerticalAlignment = VerticalAlignment.Center
                });

                if (!string.IsNullOrEmpty(view.question.QuestionExplication))
                {
                    AddRow(view, new TextBlock
                    {
                        Text = view.question.QuestionExplication,
                        FontSize = answerFontSize,
                        Foreground = Brushes.White,
                        TextWrapping = TextWrapping.Wrap,
                        Margin = new Thickness(answerIndentPxSize / 2, 0, 0, 0)
                    });
                }

                if (view.question.RadioButtonAnswer != null && view.question.RadioButtonAnswer.Count > 0)
                {
                    foreach (Answer answer in view.question.RadioButtonAnswer)
                    {
                        // All buttons share one grid, so WPF would otherwise group every button
                        // together; the per-question GroupName makes choices exclusive only within
                        // their own question.
                        RadioButton radioButton = new RadioButton
                        {
                            GroupName = "Question" + view.number.ToString(),
                            Content = new TextBlock { Text = answer.Text, TextWrapping = TextWrapping.Wrap },
                            FontSize = answerFontSize,
                            Foreground = Brushes.White,
                            MinHeight = Math.Max(answerPxSize, answerRadioButtonPxSize),
                            VerticalContentAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(answerIndentPxSize, 0, 0, 0)
                        };
                        // Both events re-run the visibility pass; picking another answer raises
                        // Unchecked on the old button and Checked on the new one.
                        radioButton.Checked += (s, e) => UpdateRelatedQuestions();
                        radioButton.Unchecked += (s, e) => UpdateRelatedQuestions();
                        view.radioButtons.Add(radioButton);
                        AddRow(view, radioButton);
                    }
                }
                else if (view.question.SliderLevelAnswer != null)
                {
                    SliderLevel level = view.question.SliderLevelAnswer;
                    // TickFrequency gives ten intervals: Min 0 and Max 100 put a tick every 10.
                    // The value is not snapped to the ticks.
                    view.slider = new Slider
                    {
                        Minimum = level.Min,
                        Maximum = level.Max,
                        Value = level.Min,
                        TickFrequency = (level.Max - level.Min) / 10.0,
                        TickPlacement = TickPlacement.BottomRight,
                        Height = sliderPxSize,
                        Margin = new Thickness(answerIndentPxSize, 0, answerIndentPxSize, 0)
                    };
                    // Attached after the initializer, so setting the start value does not mark the
                    // slider answered; any later change does.
                    view.slider.ValueChanged += (s, e) => view.sliderAnswered = true;
                    AddRow(view, view.slider);

                    // 最小率と最大率の間に10段階で表示する
                    UniformGrid labels = new UniformGrid { Rows = 1, Columns = 11, Margin = new Thickness(answerIndentPxSize, 0, answerIndentPxSize, 0) };
                    for (int step = 0; step <= 10; step++)
                    {
                        // Eleven labels from Min to Max: Min 0, Max 5 and text "%" give 0%, 0.5%,
                        // … 5%, printed with a dot whatever the system culture.
                        double value = level.Min + (level.Max - level.Min) * step / 10.0;
                        labels.Children.Add(new TextBlock
                        {
                            Text = value.ToString(CultureInfo.InvariantCulture) + level.Text,
                            FontSize = answerFontSize,
                            Foreground = Brushes.White,
                            HorizontalAlignment = HorizontalAlignment.Center
                        });
                    }
                    AddRow(view, labels);
                }
                else
                {
                    // AcceptsReturn false keeps Enter from adding line breaks to the answer.
                    view.textBox = new TextBox
                    {
                        FontSize = answerFontSize,
                        MinHeight = answerPxSize,
                        TextWrapping = TextWrapping.Wrap,
                        AcceptsReturn = false,
                        Margin = new Thickness(answerIndentPxSize, 0, answerIndentPxSize, 0)
                    };
                    AddRow(view, view.textBox);
                }
            }

            // Nothing is checked yet, so this first pass hides every question named by any answer.
            UpdateRelatedQuestions();
        }

        /// <summary>
        /// A question named in some answer's RelationatedQuestion is shown only while one of the
        /// answers naming it is selected.
        /// </summary>
        private void UpdateRelatedQuestions()
        {
            // related gathers every question number named by any answer; shown keeps only those
            // named by a checked answer.
            HashSet<int> related = new HashSet<int>();
            HashSet<int> shown = new HashSet<int>();

            foreach (QuestionView view in views)
            {
                if (view.question.RadioButtonAnswer == null)
                {
                    continue;
                }
                for (int j = 0; j < view.question.RadioButtonAnswer.Count; j++)
                {
                    foreach (int number in view.question.RadioButtonAnswer[j].RelationatedQuestion)
                    {
                        related.Add(number);
                        // Index j pairs the answer with its button, as Build created them in the
                        // same order.
                        if (view.radioButtons[j].IsChecked == true)
                        {
                            shown.Add(number);
                        }
                    }
                }
            }

            foreach (QuestionView view in views)
            {
                // Questions no answer names are always visible. Example: if question 1's answer 2
                // names question 3, question 3 stays collapsed until that answer is checked.
                // Hiding keeps the question's answer, and OutputFile and ClacScore still use it.
                Visibility visibility = (!related.Contains(view.number) || shown.Contains(view.number)) ? Visibility.Visible : Visibility.Collapsed;
                foreach (UIElement element in view.elements)
                {
                    element.Visibility = visibility;
                }
            }
        }

        private bool IsShown(QuestionView view)
        {
            // Only the first element is read, since UpdateRelatedQuestions gives all of a view's
            // elements the same visibility; a view with no elements counts as shown.
            return view.elements.Count == 0 || view.elements[0].Visibility == Visibility.Visible;
        }

        /// <summary>
        /// Selected answer number, counting from 1; 0 when none or not a radio button question.
        /// </summary>
        private int SelectedAnswer(QuestionView view)
        {
            // Returns the first checked button; the shared GroupName lets at most one be checked.
            for (int j = 0; j < view.radioButtons.Count; j++)
            {
                if (view.radioButtons[j].IsChecked == true)
                {
                    return j + 1;
                }
            }
            return 0;
        }

        private QuestionView View(int number)
        {
            // Out-of-range numbers from a file or a condition give null, and callers skip them.
            return (number >= 1 && number <= views.Count) ? views[number - 1] : null;
        }

        private bool IsAnswered(QuestionView view)
        {
            if (view.radioButtons.Count > 0)
            {
                return SelectedAnswer(view) != 0;
            }
            if (view.slider != null)
            {
                return view.sliderAnswered;
            }
            // Build gives a text box to every view without buttons or a slider. Any text, even
            // spaces, counts as an answer.
            return view.textBox.Text.Length > 0;
        }

        /// <summary>
        /// Value of the answer, or NotAnswareDefaultValue when the question was not answered.
        /// Text questions count 0.
        /// </summary>
        private double AnswerValue(QuestionView view)
        {
            // Checked before IsAnswered, so a text question yields 0 even when empty and never its
            // NotAnswareDefaultValue.
            if (view.textBox != null)
            {
                return 0;
            }
            if (!IsAnswered(view))
            {
                return view.question.NotAnswareDefaultValue;
            }
            if (view.slider != null)
            {
                return view.slider.Value;
            }
            // SelectedAnswer is at least 1 here, because IsAnswered passed.
            return view.question.RadioButtonAnswer[SelectedAnswer(view) - 1].Value;
        }

        /// <summary>
        /// Full marks of one question: the slider's Max, the largest radio answer Value, or 0 for
        /// text.
        /// </summary>
        private double MaxValue(QuestionView view)
        {
            if (view.slider != null)
            {
                return view.question.SliderLevelAnswer.Max;
            }
            double max = 0;
            if (view.radioButtons.Count > 0)
            {
                // Starting from MinValue keeps all-negative answer values right: values -3 and -1
                // give -1, not 0.
                max = double.MinValue;
                foreach (Answer answer in view.question.RadioButtonAnswer)
                {
                    max = Math.Max(max, answer.Value);
                }
            }
            return max;
        }

        /// <summary>
        /// Numbers of the shown obligatory questions (radio button or slider) left unanswered.
        /// </summary>
        public List<int> CheckObligatoryQuestions()
        {
            List<int> list = new List<int>();
            foreach (QuestionView view in views)
            {
                // Text questions are never reported here, and collapsed questions are not asked
                // for.
                if (view.question.Obligatory && view.textBox == null && IsShown(view) && !IsAnswered(view))
                {
                    list.Add(view.number);
                }
            }
            return list;
        }

        /// <summary>
        /// Writes the answers: a header row, then per question its number, text, the answer as
        /// shown, the selection (answer number or slider value, empty when unanswered) and its
        /// value.
        /// </summary>
        public void OutputFile(string path)
        {
            using (CsvFileWriter writer = new CsvFileWriter(path))
            {
                CsvRow header = new CsvRow();
                header.Add("No");
                header.Add("Question");
                header.Add("Answer");
                header.Add("Selected");
                header.Add("Value");
                writer.WriteRow(header);

                foreach (QuestionView view in views)
                {
                    // A text question writes its text and an empty Selected. An unanswered
                    // question leaves both empty, while Value still gets NotAnswareDefaultValue.
                    string answerText = "";
                    string selected = "";
                    if (view.textBox != null)
                    {
                        answerText = view.textBox.Text;
                    }
                    else if (IsAnswered(view))
                    {
                        if (view.slider != null)
                        {
                            // Invariant culture writes a dot, so Fill's invariant parse reads the
                            // same number back under any system culture.
                            selected = view.slider.Value.ToString(CultureInfo.InvariantCulture);
                            answerText = selected + view.question.SliderLevelAnswer.Text;
                        }
                        else
                        {
                            int number = SelectedAnswer(view);
                            selected = number.ToString();
                            answerText = view.question.RadioButtonAnswer[number - 1].Text;
                        }
                    }

                    CsvRow row = new CsvRow();
                    row.Add(view.number.ToString());
                    row.Add(view.question.QuestionText);
                    row.Add(answerText);
                    row.Add(selected);
                    row.Add(AnswerValue(view).ToString(CultureInfo.InvariantCulture));
                    // WriteRow quotes fields holding commas, quotes or line breaks, so question
                    // and answer text survive the round trip through Fill.
                    writer.WriteRow(row);
                }
            }
        }

        /// <summary>
        /// Restores the answers from a file written by OutputFile.
        /// </summary>
        public void Fill(string path)
        {
            using (CsvFileReader reader = new CsvFileReader(path))
            {
                CsvRow row = new CsvRow();
                // The header row is read and dropped; on an empty file the loop below ends at
                // once.
                reader.ReadRow(row);    // header

                // ReadRow clears the row before filling it, so one instance serves every line.
                while (reader.ReadRow(row))
                {
                    int number;
                    QuestionView view;
                    // Rows are matched by question number, not by order. Short rows, non-numeric
                    // numbers and numbers outside the question list are skipped.
                    if (row.Count < 4 || !int.TryParse(row[0], out number) || (view = View(number)) == null)
                    {
                        continue;
                    }

                    // Text questions read the Answer column; the other kinds read Selected.
                    if (view.textBox != null)
                    {
                        view.textBox.Text = row[2];
                    }
                    else if (view.slider != null)
                    {
                        double value;
                        // Setting an equal value raises no ValueChanged, so the flag is set here
                        // directly. An empty or unparsable Selected leaves the slider as it was.
                        if (double.TryParse(row[3], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                        {
                            view.slider.Value = value;
                            view.sliderAnswered = true;
                        }
                    }
                    else
                    {
                        int selected;
                        // Clearing first means an empty or invalid Selected leaves the question
                        // unanswered. Each change raises the button events, so visibility follows
                        // the restored answers.
                        foreach (RadioButton radioButton in view.radioButtons)
                        {
                            radioButton.IsChecked = false;
                        }
                        if (int.TryParse(row[3], out selected) && selected >= 1 && selected <= view.radioButtons.Count)
                        {
                            view.radioButtons[selected - 1].IsChecked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scores one result table: every question counts its answer's value; where a condition's
        /// check holds (its question has the given answer selected), each change whose question
        /// has its answer selected counts NewValue instead. myscore gets the sum, totalScore the
        /// sum of the highest values; the row is kept for OutputScore.
        /// </summary>
        public void ClacScore(EvaluationResult item, ref double myscore, ref double totalScore)
        {
            // Keyed by question number. Text questions get no entry and add nothing to either
            // total.
            Dictionary<int, double> values = new Dictionary<int, double>();
            foreach (QuestionView view in views)
            {
                if (view.textBox == null)
                {
                    values[view.number] = AnswerValue(view);
                    // Full marks come from MaxValue and ignore the condition changes below.
                    totalScore += MaxValue(view);
                }
            }

            foreach (Condition condition in item.ConditionList)
            {
                QuestionView checkView = condition.Check == null ? null : View(condition.Check.QuestionNumber);
                // For a slider or text question SelectedAnswer is 0, so such a check holds only
                // when AnswerSelected is 0, as it does for an unanswered radio question.
                if (checkView == null || SelectedAnswer(checkView) != condition.Check.AnswerSelected)
                {
                    continue;
                }
                foreach (Change change in condition.ChangeList)
                {
                    QuestionView changeView = View(change.QuestionNumber);
                    // A later condition overwrites an earlier one for the same question. Example:
                    // question 2's answer 1 is worth 3; if question 1 has answer 2 selected and a
                    // change names question 2, answer 1, NewValue 5, question 2 counts 5.
                    if (changeView != null && SelectedAnswer(changeView) == change.AnswerNumber)
                    {
                        values[change.QuestionNumber] = change.NewValue;
                    }
                }
            }

            foreach (double value in values.Values)
            {
                myscore += value;
            }

            // Both sums are added onto the caller's values, so if the caller passes running
            // totals, the stored row shows cumulative figures.
            scoreRows.Add(new string[] { item.Title, totalScore.ToString(CultureInfo.InvariantCulture), myscore.ToString(CultureInfo.InvariantCulture) });
        }

        /// <summary>
        /// Writes the rows scored so far: a header, then title, full marks and result per table.
        /// </summary>
        public void OutputScore(string path)
        {
            using (CsvFileWriter writer = new CsvFileWriter(path))
            {
                CsvRow header = new CsvRow();
                header.Add("Title");
                header.Add("Total");
                header.Add("Score");
                writer.WriteRow(header);

                foreach (string[] scoreRow in scoreRows)
                {
                    CsvRow row = new CsvRow();
                    row.AddRange(scoreRow);
                    writer.WriteRow(row);
                }
            }
            // Clearing after writing means each OutputScore file holds only the tables scored
            // since the previous one.
            scoreRows.Clear();
        }
    }
}
