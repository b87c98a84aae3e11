/*
 * Contract to start and stop traffic capture, called through the service provider extensions.
 */
namespace DofusRetroSniffer;

public interface ISniffer
{
   void StartCapture();
   void StopCapture();
}
