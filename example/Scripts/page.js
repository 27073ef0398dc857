// The example page's own script: its error handler and the calls it makes on load.
function showError(data) {
    document.getElementById("error").innerHTML = data;
}

window.onload = function () {
    Demo.Calc.Add(2, 40);
    Demo.Calc.Hello(function (data) {
        document.getElementById("greeting").innerHTML = data;
    });
    Demo.Calc.Fail();
    // A click at a known place on the button, whose proxy records where it was clicked.
    document.getElementById("divide").dispatchEvent(new MouseEvent("click", { bubbles: true, clientX: 55, clientY: 66 }));
    var position = webRestExplorer.currentPosition;
    document.getElementById("position").innerHTML = position.x + "," + position.y;
};
