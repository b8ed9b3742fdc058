/*
 * Declares a factory and registry for screen presenters: each Create method pairs a view interface
 * with a device transceiver and returns the matching presenter type, and each RemovePresenter
 * overload takes one of those types back. C# picks the overload by the argument's static type, so
 * a presenter held as a different type will not reach the right removal. The manager also carries
 * state shared across screens, the logical class and the last zone page, and looks up the two
 * device presenter kinds by transceiver.
 */
using Lightwave.Core.Presenters;
using garviNo.Device;
using Lightwave.Core.Views;

namespace Lightwave.Core.Presenters
{
    public interface IPresenterManager
    {
        LogicalClass LogicalClass { get; set;}
        int LastZonePage {get; set;}

        /// <summary>
        /// Only the lesson zone presenter can be read back here; every other presenter is reached
        /// only through the value its Create call returned, so the caller must keep it.
        /// </summary>
        LessonZonePresenterBase    
            LessonZonePresenter { get; }
   
        LessonZonePresenterBase
            CreateLessonZonePresenter(ILessonZoneView view, IDeviceTransceiver deviceMessenger);
       
        TeachClassPresenterBase
            CreateTeachClassPresenter(ITeachClassView view, IDeviceTransceiver deviceMessenger);

        EndClassPresenterBase
            CreateEndClassPresenter(IEndClassView view, IDeviceTransceiver deviceMessenger);

        FavoritesPresenterBase
            CreateFavoritesPresenter(IFavoritesView view, IDeviceTransceiver deviceMessenger);

        NotesPresenterBase
            CreateNotesPresenter(INotesView view, IDeviceTransceiver deviceMessenger);

        QuestionZonePresenterBase
            CreateQuestionZonePresenter(IQuestionZoneView questionZoneView, IDeviceTransceiver deviceMessenger);

        StatusBarPresenterBase
            CreateStatusBarPresenter(IStatusBarView view, IDeviceTransceiver deviceMessenger);

        PresenterDevicePresenter
           CreatePresenterDevicePresenter(IPresenterView view, IDeviceTransceiver deviceMessenger);

        StudentAnnotationDevicePresenter
            CreateStudentAnnotationDevicePresenter(
                IStudentAnnotationDeviceView view, 
                IDeviceTransceiver deviceMessenger);
        MultiUserControlPresenterBase
            CreateMultiUserControlPresenter(
                IMultiUserControlView view, 
                IDeviceTransceiver deviceMessenger);

        ResultsZonePresenterBase
            CreateResultsZonePresenter(IResultsZoneView view, IDeviceTransceiver deviceMessenger);
        
        SelectClassPresenterBase
            CreateSelectClassPresenter(ISelectClassView view, IDeviceTransceiver deviceMessenger);

        /// <summary>
        /// There is one overload for each presenter type created above, so each Create call has a
        /// matching removal.
        /// </summary>
        void RemovePresenter(LessonZonePresenterBase p);
        void RemovePresenter(TeachClassPresenterBase p);
        void RemovePresenter(EndClassPresenterBase p);
        void RemovePresenter(FavoritesPresenterBase p);
        void RemovePresenter(NotesPresenterBase p);
        void RemovePresenter(QuestionZonePresenterBase p);
        void RemovePresenter(StatusBarPresenterBase p);
        void RemovePresenter(PresenterDevicePresenter p);
        void RemovePresenter(StudentAnnotationDevicePresenter p);
        void RemovePresenter(MultiUserControlPresenterBase p);
        void RemovePresenter(ResultsZonePresenterBase p);
        void RemovePresenter(SelectClassPresenterBase p);

        /// <summary>
        /// The lookup is keyed by the transceiver object, so it has to be the same transceiver that
        /// was passed to the matching Create call.
        /// </summary>
        PresenterDevicePresenter
            GetPresenterDevicePresenter(IDeviceTransceiver device);

        StudentAnnotationDevicePresenter
            GetStudentAnnotationDevicePresenter(IDeviceTransceiver device);
    }
}
