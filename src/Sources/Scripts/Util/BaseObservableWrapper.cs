namespace DALRARA.SwitchBlade.Util
{
	public abstract partial class BaseObservableWrapper<TReported, TObserved>
	{
		// The wrapped observable changed: map it to the observable we report from, then re-read the value
		private void OnWrappedObservableValueChanged() {
			var reporter = CurrentWrappedObservable != null ? GetReportingObservable( CurrentWrappedObservable ) : null;
			if( reporter != CurrentReporter ) {
				if( CurrentReporter != null ) CurrentReporter.OnValueChanged -= ReportedValueChanged;
				CurrentReporter = reporter;
				if( CurrentReporter != null ) CurrentReporter.OnValueChanged += ReportedValueChanged;
			}
			ReportedValueChanged();
		}
	}
}
