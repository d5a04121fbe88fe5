/*
 * Command and handler that add a calendar account. The handler passes the request's account
 * straight to the model's AddNewAccount, with no sync lock and no badge or schedule refresh.
 */
using BraneLin.Apps.Common.Mediator;

using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;

namespace XCalendarApp.ApplicationControl.Commands.Accounts
{
  public class AddNewAccountCommand : IRequest
  {
    public ICalendarAccount Account { get; set; }
  }

  public class AddNewAccountCommandHandler : IRequestHandler<AddNewAccountCommand>
  {
    public AddNewAccountCommandHandler(IModel model)
    {
      // The cast throws InvalidCastException if the injected IModel is not the concrete
      // Model.Model.
      _model = (Model.Model) model;
    }

    public void Handle(AddNewAccountCommand request)
    {
      _model.AddNewAccount(request.Account);
    }

    private readonly Model.Model _model;
  }
}
