/*
 * Edits the comment, course number and seat of the sales page's active order item in a dialog. The
 * constructor copies the item's current values into Comment, Course and Seat. Accept and the
 * SetCourse presets write them back, save through SaveChangesToCompositeOrder and set DialogResult
 * to true. Cancel only sets DialogResult to false and writes nothing back.
 */
using CyriLix.Interfaces;
using IxnoNo;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace CyriLix.ViewModel
{
    public class OrderPropertiesViewModel : ViewModelBase
    {
        private string _comment;

        private int _course;

        private int _seat;

        private bool? _dialogResult;

        private readonly IHttpDataService _httpDataService;

        private readonly MainViewModel _main;

        /// <summary>
        /// Writes all three properties to the item read from _main.SalesPage at the moment of the
        /// call and saves it; only then does it signal success through DialogResult.
        /// </summary>
        private void ExecuteAccept()
        {
            _main.SalesPage.ActiveOrderItem.Comment = Comment;
            _main.SalesPage.ActiveOrderItem.CourseNumber = Course;
            _main.SalesPage.ActiveOrderItem.PlaceNumber = Seat;
            _httpDataService.SaveChangesToCompositeOrder(_main.SalesPage.ActiveOrderItem);
            DialogResult = true;
        }


        /// <summary>
        /// The parameter must be a numeric string, since int.Parse throws on anything else. Values
        /// 1, 2 and 3 each replace Comment with a fixed text, set Course to -1, 50 or 999 and
        /// accept at once, so any typed comment is overwritten. Other numbers do nothing.
        /// </summary>
        public RelayCommand<string> SetCourse
        {
            get
            {
                return new RelayCommand<string>(param =>
                        {
                            switch (int.Parse(param))
                            {
                                case 1:
                                    Comment = "Vorspeise";
                                    Course = -1;
                                    ExecuteAccept();
                                    break;

                                case 2:
                                    Comment = "Hauptspeise";
                                    Course = 50;
                                    ExecuteAccept();
                                    break;

                                case 3:
                                    Comment = "Nachspeise";
                                    Course = 999;
                                    ExecuteAccept();
                                    break;
                            }
                        });
            }
        }

        public RelayCommand Cancel
        {
            get
            {
                return new RelayCommand(() =>
                         {
                             DialogResult = false;
                         });
            }
        }

        public RelayCommand Accept
        {
            get
            {
                return new RelayCommand(ExecuteAccept);
            }
        }

        public string Comment
        {
            get
            {
                // Null becomes an empty string, so the view always reads a string.
                return _comment ?? (_comment = string.Empty);
            }
            set
            {
                _comment = value;
                RaisePropertyChanged("Comment");
            }
        }

        public int Course
        {
            get
            {
                return _course;
            }
            set
            {
                _course = value;
                RaisePropertyChanged("Course");
            }
        }

        public int Seat
        {
            get
            {
                return _seat;
            }
            set
            {
                _seat = value;
                RaisePropertyChanged("Seat");
            }
        }

        public bool? DialogResult
        {
            get
            {
                return _dialogResult;
            }
            set
            {
                _dialogResult = value;
                RaisePropertyChanged("DialogResult");
            }
        }

        public OrderPropertiesViewModel(
              MainViewModel main,
              IHttpDataService httpDataService)
        {
            _main = main;
            _httpDataService = httpDataService;
            // Seat, Course and Comment are copied from the active item, so
            // _main.SalesPage.ActiveOrderItem must be set before this view model is created.
            Seat = _main.SalesPage.ActiveOrderItem.PlaceNumber;
            Course = _main.SalesPage.ActiveOrderItem.CourseNumber;
            Comment = _main.SalesPage.ActiveOrderItem.Comment;
        }
    }
}
