/*
 * Backs a dialog that edits the comment, course number and seat of the sales page's active order
 * item. The constructor copies these three values from that item, so the item must be non-null
 * when the view model is created. Accept writes the values back, saves them through the data
 * service and sets DialogResult to true; Cancel only sets DialogResult to false. The course
 * shortcuts fill in a preset comment and course number, then accept at once.
 */
using CyriLix.Interfaces;
using IxnoNo;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.ServiceLocation;
using GalaSoft.MvvmLight;

namespace CyriLix.ViewModel
{
    public class OrderPropertiesViewModel : ViewModelBase
    {
        private string _comment;
        private int _course;
        private int _seat;

        /// <summary>
        /// Stays null until Accept or Cancel sets it to true or false.
        /// </summary>
        private bool? _dialogResult;

        private readonly IHttpDataService _httpDataService;
        private readonly MainViewModel _main;

        /// <summary>
        /// The values are written onto the live item before saving, so the item keeps them even if
        /// the save throws.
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
        /// Parses the parameter as an int. The values 1, 2 and 3 pick a preset, any other number
        /// does nothing, and non-numeric text throws FormatException.
        /// </summary>
        public RelayCommand<string> SetCourse => new RelayCommand<string>((param) =>
                                                 {
                                                     switch (int.Parse(param))
                                                     {
                                                         case 1:
                                                             ExecuteSetFirstCourse();
                                                             break;
                                                         case 2:
                                                             ExecuteSetSecondCourse();
                                                             break;
                                                         case 3:
                                                             ExecuteSetThirdCourse();
                                                             break;
                                                         default:
                                                             return;
                                                     }
                                                 });

        /// <summary>
        /// Each preset replaces any typed comment and course, keeps the current seat, and accepts
        /// immediately. The presets set course -1, 50 and 999 respectively.
        /// </summary>
        private void ExecuteSetFirstCourse()
        {
            Comment = "Vorspeise";
            Course = -1;
            ExecuteAccept();
        }

        private void ExecuteSetSecondCourse()
        {
            Comment = "Hauptspeise";
            Course = 50;
            ExecuteAccept();
        }

        private void ExecuteSetThirdCourse()
        {
            Comment = "Nachspeise";
            Course = 999;
            ExecuteAccept();
        }

        public RelayCommand Cancel => new RelayCommand(() =>
        {
            DialogResult = false;
        });

        /// <summary>
        /// A new command object is built on every read, as with SetCourse and Cancel.
        /// </summary>
        public RelayCommand Accept => new RelayCommand(ExecuteAccept);

        public string Comment
        {
            get => _comment ?? (_comment = string.Empty);
            set
            {
                _comment = value;
                RaisePropertyChanged();
            }
        }

        public int Course
        {
            get => _course;
            set
            {
                _course = value;
                RaisePropertyChanged();
            }
        }

        public int Seat
        {
            get => _seat;
            set
            {
                _seat = value;
                RaisePropertyChanged();
            }
        }

        public bool? DialogResult
        {
            get => _dialogResult;
            set
            {
                _dialogResult = value;
                RaisePropertyChanged();
            }
        }

        public OrderPropertiesViewModel(MainViewModel main,IHttpDataService httpDataService)
        {
            _main = main;
            _httpDataService = httpDataService;

            Seat = _main.SalesPage.ActiveOrderItem.PlaceNumber;
            Course = _main.SalesPage.ActiveOrderItem.CourseNumber;
            Comment = _main.SalesPage.ActiveOrderItem.Comment;
        }
    }
}
